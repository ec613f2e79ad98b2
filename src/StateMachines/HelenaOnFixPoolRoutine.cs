/*
 * Runs a short cutscene at the pool and then loops Helena through inspection points. Go waits for
 * her to stop and faces her right. StartCutscene freezes the player, shows cinematic borders and
 * plays two dialogs with a notes animation between them. ContinueInspection then repeats forever:
 * face down, play "notes_s" twice, and walk to one of four random inspection anchors. Skip only
 * removes the animation overload.
 */
using System.Collections.Generic;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder.Assets;
using Murder.Core.Ai;
using Murder.Core.Dialogs;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using Road.StateMachines;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.Implemented)]
public class HelenaOnFixPoolRoutine : RoutineStateMachine
{
    public HelenaOnFixPoolRoutine()
    {
    }

    protected override IEnumerator<Wait> Go()
    {
        // Waits out any movement already underway before she faces right.
        var helena = FetchRequiredActor(NpcId.Helena, flags: NpcInitializeFlags.DoNotActivate);

        while (helena.IsMoving())
        {
            yield return Wait.NextFrame;
        }

        helena.SetFacing(Murder.Helpers.Direction.Right);

        yield return GoTo(StartCutscene);
    }


    protected IEnumerator<Wait> StartCutscene()
    {
        var helena = FetchRequiredActor(NpcId.Helena, flags: NpcInitializeFlags.DoNotActivate);

        // Player freeze and borders last only for the two dialogs and end when the block exits.
        using (var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))

        using (var cinematicBorder = new CinematicBorder(World))
        {
            yield return Wait.ForRoutine(Talk(_dialogs[0]));

            yield return Wait.ForSeconds(2);

            EntityServices.PlayAnimationOverload(helena, "notes_s", AnimationOverloadProperties.Loop);

            yield return Wait.ForSeconds(1);

            yield return Wait.ForRoutine(Talk(_dialogs[1]));
        }

        yield return GoTo(ContinueInspection);
    }

    protected IEnumerator<Wait> ContinueInspection()
    {
        var helena = FetchRequiredActor(NpcId.Helena, flags: NpcInitializeFlags.DoNotActivate);

        while (true)
        {
            // The first pass goes straight on; later passes wait here for the walk started at the
            // end of the previous pass.
            while (helena.IsMoving())
            {
                yield return Wait.NextFrame;
            }

            helena.SetFacing(Murder.Helpers.Direction.Down);

            EntityServices.PlayAnimationOverload(helena, "notes_s", AnimationOverloadProperties.Loop);

            // Each play is followed by an AnimationCompleteMessage wait and a three-second pause.
            yield return Wait.ForMessage<Murder.Messages.AnimationCompleteMessage>(helena);

            yield return Wait.ForSeconds(3);

            EntityServices.PlayAnimationOverload(helena, "notes_s", AnimationOverloadProperties.Loop);

            yield return Wait.ForMessage<Murder.Messages.AnimationCompleteMessage>(helena);

            yield return Wait.ForSeconds(3);

            // Next(4) yields 0 to 3; 1 to 3 pick their anchors, and 0 falls to the default, so a
            // roll of 0 sends her to "helena-inspecting4".
            int rand = Murder.Game.Random.Next(4);

            // Move to a random inspection point
            System.Numerics.Vector2 inspectionPoint = rand switch
            {
                1 => FetchRequiredAnchor("helena-inspecting"),
                2 => FetchRequiredAnchor("helena-inspecting2"),
                3 => FetchRequiredAnchor("helena-inspecting3"),
                _ => FetchRequiredAnchor("helena-inspecting4")
            };

            helena.SetPathfind(inspectionPoint, PathfindAlgorithmKind.HAAstar);
        }
    }
    protected override void Skip()
    {
        var helena = FetchRequiredActor(NpcId.Helena, flags: NpcInitializeFlags.DoNotActivate);

        helena.RemoveAnimationOverload();
    }
}
