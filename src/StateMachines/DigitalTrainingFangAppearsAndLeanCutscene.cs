/*
 * On each InteractMessage, overrides the interaction dialog of the NPC fetched as NpcId.Sword and
 * makes sure it stands at the "fang1" anchor. If the NPC is inactive or elsewhere, it first plays
 * its disappear animation or is activated. It is then moved to the anchor facing down and plays
 * appear followed by the lean animations. After that, the optional OnAppear interaction runs when
 * a player exists, and the drop shadow returns. If the NPC is already active at the anchor, only
 * the dialog override happens.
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

public class DigitalTrainingFangAppearsAndLeanCutscene : CutsceneStateMachine
{   
    /// <summary>
    /// Optional reaction run after each reappearance; null skips it, and it also needs a player
    /// entity.
    /// </summary>
    public readonly NpcEventReactionInteraction? OnAppear;

    public DigitalTrainingFangAppearsAndLeanCutscene() 
    {
        State(WaitUntilShowFang);
    }

    IEnumerator<Wait> WaitUntilShowFang()
    {
        var save = SaveServices.GetOrCreateSave();
        var library = LibraryServices.GetRoadLibrary();

        // Fetched once; the exact vector is compared against the NPC's position on every
        // interaction.
        var position = FetchRequiredAnchor("fang1");

        while (true)
        {
            yield return Wait.ForMessage<InteractMessage>();

            Entity fang = NpcServices.FetchAndInitializeNpc(World, NpcId.Sword, ClothesKind.Casual, NpcInitializeFlags.DoNotActivate);
            
            // Set on every interaction, before the position check, so it applies even when the NPC
            // does not move.
            DialogueServices.SetOverrideSituation(NpcServices.InteractionTarget(fang), SituationOrigin.Interaction, _dialogs[0]);

            // Exact vector equality with the anchor decides whether the NPC must be moved; any
            // offset triggers the full reappearance.
            if (!fang.IsActive || fang.GetPosition().ToVector2() != position)
            {
                if (fang.IsActive)
                {
                    fang.SetDisableDropShadow();
                    RoadEntityServices.PlayAnimationOrSprite(fang, "disappear", AnimationOverloadProperties.Destroy | AnimationOverloadProperties.UseColliderAsAnchor);
                    yield return Wait.ForMessage<AnimationCompleteMessage>(fang, 0.7f);
                }
                else
                {
                    fang.Activate();
                }
                
                fang.SetDisableDropShadow();
                fang.SetPosition(FetchRequiredAnchor("fang1"));
                fang.SetFacing(Direction.Down);
                
                // Plays appear, lean_s and lean_idle_s in sequence. The wait below is for the
                // completion message with 0.7 given as its second argument.
                fang.PlayAnimationOverload(["appear", "lean_s", "lean_idle_s"], AnimationOverloadProperties.SyncAnimations | AnimationOverloadProperties.UseCaseInsensitiveAnimation);
                yield return Wait.ForMessage<AnimationCompleteMessage>(fang, 0.7f);

                {
                    Entity? player = World.TryGetUniqueEntityPlayer();
                    if (player is not null)
                    {
                        if (OnAppear is { } onAppear)
                        {
                            // This cutscene's entity, not the NPC, is passed as the interaction's
                            // third argument.
                            onAppear.Interact(World, player, Entity);
                        }
                    }
                }

                fang.RemoveDisableDropShadow();
            }

            // One frame passes before the loop waits for the next interaction.
            yield return Wait.NextFrame;
        }
        
    }
}
