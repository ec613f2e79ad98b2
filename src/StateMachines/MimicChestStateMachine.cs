/*
 * Turns a mimic into a chest when a StartMessage arrives. Interaction is disabled and the "grow"
 * animation plays. After that, the root entity is rebuilt from ChestPrefab, and the machine then
 * idles forever. If RevertAfterDay is set, a trigger is also scheduled for the next save-day that
 * replaces the entity again with that prefab.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Interactions;
using Murder.Assets;
using Murder.Attributes;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Interactions;
using Road.Messages;
using Road.Services;
using System.Collections.Immutable;

namespace Road.StateMachines;

[EventMessages(EventMessageAttributeFlags.FromEntity, "offer", "create")]
public class MimicChestStateMachine : CutsceneStateMachine
{
    [GameAssetId<PrefabAsset>]
    public readonly Guid ChestPrefab = Guid.Empty;

    [GameAssetId<PrefabAsset>]
    public readonly Guid? RevertAfterDay;

    public MimicChestStateMachine() => State(WaitForActivate);

    public IEnumerator<Wait> WaitForActivate()
    {
        yield return Wait.ForMessage<StartMessage>();
        yield return GoTo(Transform);
    }

    public IEnumerator<Wait> Transform()
    {
        // All later work uses the root entity, not this machine's own entity, because the root is
        // what gets replaced.
        Entity entity = EntityServices.FindRootEntity(Entity);

        entity.SetDisableInteractOnButtonPress();
        EntityServices.PlaySpriteAnimationOnce(entity, "grow");
        // Interaction stays disabled until the grow animation reports completion.
        yield return Wait.ForMessage<AnimationCompleteMessage>(entity, 2);

        // The same entity handle stays in use after the replacement, so "near-idle" plays on the
        // rebuilt entity.
        AssetServices.ReplaceEntity(World, entity, ChestPrefab);

        EntityServices.PlaySpriteAnimation(entity, "near-idle");

        var save = SaveServices.GetOrCreateSave();

        if (RevertAfterDay != null)
        {
            // A single interaction fires on the trigger: it swaps the entity itself, through
            // TargetEntity.Self, for the RevertAfterDay prefab.
            var immutableArray = ImmutableCollectionsMarshal.AsImmutableArray<IInteractiveComponent>([
                new InteractiveComponent<ReplaceEntityInteraction>(new(RevertAfterDay.Value, TargetEntity.Self)),
            ]);

            // Revert after a day
            entity.SetTriggerAfterDays(save.Time.Day + 1, immutableArray);
        }

        // The state never ends, so the machine stays alive without starting another
        // transformation.
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }
}
