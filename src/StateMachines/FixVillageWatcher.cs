/*
 * Replaces the first area's bridge entity with the FixedBridge prefab once the quest blackboard
 * records FixedFirstAreaBridge. WatchForChanges first calls Initialize to detect a bridge that was
 * already replaced, then polls the flag every frame. _appliedFixedBridge makes sure the
 * replacement runs at most once per run of the machine.
 */
using System;
using System.Collections.Generic;
using Bang.Components;
using Bang.Systems;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Serialization;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Services;
using Bang.StateMachines;
using Bang.Entities;
using Murder.Components.Graphics;
using Murder.Utilities.Attributes;
using Bang.Contexts;

namespace Road.StateMachines;

public class FixVillageWatcher : CutsceneStateMachine
{
    bool _appliedFixedBridge = false;

    [GameAssetId<PrefabAsset>]
    public readonly Guid FixedBridge = Guid.Empty;

    public FixVillageWatcher()
    {
        State(WatchForChanges);
    }

    IEnumerator<Wait> WatchForChanges() {

        var save = SaveServices.GetOrCreateSave();
        Initialize(save);

        while(true) {
            if (!_appliedFixedBridge && save.QuestBlackboard.FixedFirstAreaBridge) {
                FixBridgeFirstArea();
            }

            yield return Wait.NextFrame;
        }
    }

    void Initialize(RoadSaveData save)
    {
        var bridge = EntityServices.FetchTarget(Entity, World, "bridge");
        if (bridge == null) {
            return;
        }

        // The bridge counts as already fixed only when the flag is set and the bridge has no
        // InteractOnButtonPress component. If the "bridge" target is missing, the field stays
        // false.
        _appliedFixedBridge = save.QuestBlackboard.FixedFirstAreaBridge && !bridge.HasInteractOnButtonPress();
    }

    void FixBridgeFirstArea() {
        var bridge = FetchRequiredTarget("bridge", nameof(FixBridgeFirstArea));
        // Swaps the bridge entity for the FixedBridge prefab, and the field below stops the next
        // frame from replacing it again.
        AssetServices.ReplaceEntity(World, bridge, FixedBridge);

        _appliedFixedBridge = true;
    }
}
