/*
 * Sets up Jacques crouching by the frog. Go places the frog facing left with its button
 * interaction disabled, walks Jacques to the jacques-frog anchor and hands control to Feed. Feed
 * loops the crouch animation and polls the save every frame, and it re-enables the frog's
 * interaction the first time the frog's name is unlocked. Skip re-enables that interaction
 * unconditionally and clears Jacques' animation override and drop-shadow setting.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using System.Collections.Generic;
using Murder.Core.Ai;

#nullable enable

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.ImplementedButNoArt)]
public class JacquesWithFrogsRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        var frog = FetchRequiredActor(NpcId.Frog, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        frog.SetPosition(FetchRequiredAnchor("frog"));
        frog.SetFacing(Direction.Left);
        frog.InteractionTarget()!.SetDisableInteractOnButtonPress();

        var jacquesTargetPosition = FetchRequiredAnchor("jacques-frog");
        var jacques = FetchRequiredActor(NpcId.Jacques, ClothesKind.None, NpcInitializeFlags.DoNotActivate);

        // Waits for the A* walk to end, then sets his facing and places him exactly on the anchor.
        jacques.SetPathfind(jacquesTargetPosition, PathfindAlgorithmKind.Astar);
        while (RoadEntityServices.IsMoving(jacques))
            yield return Wait.NextFrame;

        jacques.SetFacing(Direction.Down);
        jacques.SetPosition(jacquesTargetPosition);

        yield return GoTo(Feed);
    }

    protected IEnumerator<Wait> Feed()
    {
        // The save is fetched once and then checked on each frame of the loop below.
        var save = SaveServices.GetOrCreateSave();
        var actor = FetchRequiredActor(NpcId.Jacques, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        actor.PlayAnimationOverload(["crouch", "crouched"],
            AnimationOverloadProperties.Loop |
            AnimationOverloadProperties.Freeze |
            AnimationOverloadProperties.Interruptable);

        // Interaction is re-enabled once the frog's name is unlocked, including when it already
        // is at entry; Skip re-enables it either way.
        var checkForFrog = true;

        while (true)
        {
            // Wait until the frog is unlocked so the player
            // doesn't interact and skip the next state.
            if (checkForFrog && save.HasUnlockedNpcName(NpcId.Frog))
            {
                // This branch runs at most once per Feed run, because checkForFrog is cleared
                // right after it.
                var frog = FetchRequiredActor(NpcId.Frog, ClothesKind.None, NpcInitializeFlags.DoNotActivate).InteractionTarget();
                frog!.RemoveDisableInteractOnButtonPress();
                checkForFrog = false;
            }

            yield return Wait.NextFrame;
        }
    }

    protected override void Skip()
    {
        var frog = FetchRequiredActor(NpcId.Frog, ClothesKind.None, NpcInitializeFlags.DoNotActivate).InteractionTarget();
        frog!.RemoveDisableInteractOnButtonPress();
        var jacques = FetchRequiredActor(NpcId.Jacques, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        jacques.RemoveAnimationOverload();
        jacques.RemoveDisableDropShadow();
    }
}
