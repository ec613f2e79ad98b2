/*
 * Keeps the Sword NPC, dressed in Clothes, at the "fang1" anchor. Every frame it fetches the NPC
 * and checks its position. When the NPC is not at the anchor, it is activated, moved there facing
 * left and starts the appear and lean animations. The routine never ends, so the NPC is put back
 * the frame after it moves away.
 */
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Diagnostics;
using Murder.Services;
using System.Collections.Generic;
using Road.Messages;
using Murder.Components;
using System.Collections.Immutable;
using Bang;
using Murder.Helpers;
using Road.Components;
using Murder.Utilities;
using Murder.Messages;
using Murder.Core.Dialogs;
using Road.Services;
using Road.Core;
using Murder.Utilities.Attributes;
using Road.Interactions;
using Road.Assets;

namespace Road.StateMachines;

public class DigitalTrainingFangAppearsCutscene : CutsceneStateMachine
{    
    public readonly NpcTalkToProperties Properties;
    /// <summary>
    /// Casual by default, and passed to FetchAndInitializeNpc on every frame.
    /// </summary>
    public readonly ClothesKind Clothes = ClothesKind.Casual;

    public DigitalTrainingFangAppearsCutscene() 
    {
        State(WaitUntilShowFang);
    }

    IEnumerator<Wait> WaitUntilShowFang()
    {
        var save = SaveServices.GetOrCreateSave();
        var library = LibraryServices.GetRoadLibrary();

        var position = FetchRequiredAnchor("fang1");
        var targetFang = FetchRequiredTarget("fang");
        while (true)
        {
            Entity fang = NpcServices.FetchAndInitializeNpc(World, NpcId.Sword, Clothes, NpcInitializeFlags.DoNotActivate);

            // Only the position is checked, not IsActive, so an inactive NPC already at the anchor
            // is left inactive.
            if (fang.GetPosition().ToVector2() != position)
            {
                fang.Activate();
                fang.SetDisableDropShadow();
                fang.SetPosition(position);
                fang.SetFacing(Direction.Left);

                // Restarts the appear and lean sequence each time the NPC is moved back to the
                // anchor.
                fang.PlayAnimationOverload(["appear", "lean_s", "lean_idle_s"], AnimationOverloadProperties.SyncAnimations | AnimationOverloadProperties.UseCaseInsensitiveAnimation);
            }

            yield return Wait.NextFrame;
        }
    }
}
