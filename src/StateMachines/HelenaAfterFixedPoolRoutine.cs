/*
 * Plays a one-off cutscene in which Helena walks to a pipe, Fiona (the unique player entity) joins
 * her, and four dialogs from _dialogs run in order while the player is frozen and cinematic
 * borders show. Between dialogs the routine waits for each actor to stop moving and sets who faces
 * whom. After the last dialog it sets RecordPlayed, sends Helena towards "fix-pool" and switches
 * to FixPool, where she idles with a looping notes animation. Skip removes that animation
 * overload.
 */
using System.Collections.Generic;
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder.Assets;
using Murder.Core.Ai;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using Road.StateMachines;

namespace Road.StateMachines
{
    [ImplementationStatus(ImplementationStatusFlags.Implemented)]
    public class HelenaAfterFixedPoolRoutine : RoutineStateMachine
    {
        protected override IEnumerator<Wait> Go()
        {
            // Helena is placed at "appear" and starts walking to "pipe" before the freeze begins,
            // so she is already moving during the one-second pause.
            var helena = FetchRequiredActor(NpcId.Helena, flags: NpcInitializeFlags.DoNotActivate);
            helena.SetGlobalPosition(FetchRequiredAnchor("appear"));
            helena.SetFacing(Murder.Helpers.Direction.Up);

            helena.SetPathfind(FetchRequiredAnchor("pipe"));

            var fiona = World.GetUniqueEntityPlayer();

            // Both disposables are released when this block exits, after the fourth dialog and
            // before RecordPlayed is set.
            using (var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
            using (var cinematicBorder = new CinematicBorder(World))
            {
                yield return Wait.ForSeconds(1);

                fiona.SetPathfind(FetchRequiredAnchor("fiona-pipe"));

                while (fiona.IsMoving())
                {
                    yield return Wait.NextFrame;
                }

                fiona.SetFacing(Murder.Helpers.Direction.Left);

                fiona.SetKeepFacing(helena.EntityId);

                // The first dialog starts only once Helena is in the camera view; if she never
                // enters it, this loop does not end.
                while (!helena.HasInCamera())
                {
                    yield return Wait.NextFrame;
                }

                yield return Wait.ForSeconds(0.1f);

                yield return Wait.ForRoutine(Talk(_dialogs[0]));

                yield return Wait.ForSeconds(0.5f);

                // Helena may still be on her path to "pipe" from the start, so this waits for her
                // to arrive before she turns up.
                while (helena.IsMoving())
                {
                    yield return Wait.NextFrame;
                }

                helena.TurnFaceTowards(Murder.Helpers.Direction.Up);

                yield return Wait.ForSeconds(0.2f);

                // Fiona's keep-facing is cleared so she can turn right, and it is set again once
                // Helena heads to "pipe-give".
                fiona.RemoveKeepFacing();

                fiona.TurnFaceTowards(Murder.Helpers.Direction.Right);

                yield return Wait.ForRoutine(Talk(_dialogs[1]));

                helena.SetMoveTo(FetchRequiredAnchor("pipe-give"));

                yield return Wait.ForSeconds(0.2f);

                fiona.SetKeepFacing(helena.EntityId);

                while (helena.IsMoving())
                {
                    yield return Wait.NextFrame;
                }

                helena.TurnFaceTowards(fiona);

                yield return Wait.ForSeconds(0.2f);

                // _dialogs must hold at least four entries, since indices 0 to 3 are read.
                yield return Wait.ForRoutine(Talk(_dialogs[2]));

                yield return Wait.ForSeconds(0.5f);

                helena.SetPathfind(FetchRequiredAnchor("pipe"));

                while (helena.IsMoving())
                {
                    yield return Wait.NextFrame;
                }

                helena.TurnFaceTowards(fiona);

                yield return Wait.ForSeconds(0.75f);

                yield return Wait.ForRoutine(Talk(_dialogs[3]));

                fiona.RemoveKeepFacing();
            }

            // This line runs only if the cutscene reaches its end.
            RecordPlayed = true;

            helena.SetPathfind(FetchRequiredAnchor("fix-pool"), PathfindAlgorithmKind.HAAstar);

            yield return GoTo(FixPool);
        }

        /// <summary>
        /// Waits for the walk to "fix-pool" that Go started, faces down, then loops "notes_s" and
        /// waits one frame at a time for as long as this state is active.
        /// </summary>
        protected IEnumerator<Wait> FixPool()
        {
            var helena = FetchRequiredActor(NpcId.Helena, flags: NpcInitializeFlags.DoNotActivate);

            while (helena.IsMoving())
            {
                yield return Wait.NextFrame;
            }

            helena.SetFacing(Murder.Helpers.Direction.Down);

            EntityServices.PlayAnimationOverload(helena, "notes_s", AnimationOverloadProperties.Loop);

            while (true)
            {
                yield return Wait.NextFrame;
            }
        }

        protected override void Skip()
        {
            var helena = FetchRequiredActor(NpcId.Helena, flags: NpcInitializeFlags.DoNotActivate);

            helena.RemoveAnimationOverload();
        }

    }
}
