/*
 * Routine that walks Thomas to the "before-work" anchor, faces him up and, after one second, seats
 * him. It deactivates the chair, moves him to the "work" anchor with a looping work animation, and
 * sets custom animations for when he speaks. Work then loops forever, checking once a second
 * whether to play a stretch. Skip undoes the setup: it removes the overload and the speech
 * override, puts him back at "before-work" facing down and reactivates the chair.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Core.Ai;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using System;
using System.Collections.Generic;
using System.Numerics;

namespace Road.StateMachines
{
    [ImplementationStatus(ImplementationStatusFlags.Implemented)]
    public class ThomasWorkFromHomeRoutine: RoutineStateMachine
    {
        protected override IEnumerator<Wait> Go()
        {
            var thomas = FetchRequiredActor(NpcId.Thomas, flags: NpcInitializeFlags.DoNotActivate);

            // Go to the table
            thomas.SetPathfind(FetchRequiredAnchor("before-work"), PathfindAlgorithmKind.Astar);
            // Pathfinding runs asynchronously; the routine polls each frame until he stops moving.
            while (thomas.IsMoving())
                yield return Wait.NextFrame;

            thomas.SetFacing(Direction.Up);
            yield return Wait.ForSeconds(1f);

            // The chair is deactivated here and reactivated only in Skip, so any change to one
            // must be mirrored in the other.
            FetchRequiredTarget("chair").Deactivate();
            EntityServices.PlayAnimationOverload(thomas, "work_loop", AnimationOverloadProperties.Interruptable | AnimationOverloadProperties.Loop);
            thomas.SetPosition(FetchRequiredAnchor("work"));
            thomas.SetFacing(Direction.Up);
            // Replaces his speak animations while seated; Skip removes this override.
            thomas.SetOverrideOnSpeakAnimation("work_look_side", "work_look_side_idle", "work_side_return");

            yield return GoTo(Work);
        }

        protected IEnumerator<Wait> Work()
        {
            // The first stretch comes 5 seconds after entering Work.
            float nextStretchAt = Game.Now + 5f;
            var actor = FetchRequiredActor(NpcId.Thomas, flags: NpcInitializeFlags.DoNotActivate);
            
            while (true)
            {
                // A stretch plays only when it is due and World.TryGetUniqueLine finds nothing.
                if (nextStretchAt < Game.Now && World.TryGetUniqueLine() == null)
                {
                    // Plays the stretch once and then falls back into the looping work animation.
                    EntityServices.PlayAnimationOverload(actor, [ "work_stretch" , "work_loop" ] , AnimationOverloadProperties.Interruptable | AnimationOverloadProperties.Loop);
                    yield return Wait.ForMessage<Murder.Messages.AnimationCompleteMessage>(actor);
                    // The next stretch is scheduled from the time the stretch animation finished.
                    nextStretchAt = Game.Now + Game.Random.Next(15,20);
                }

                yield return Wait.ForSeconds(1f);
            }
        }

        protected override void Skip()
        {
            var thomas = FetchRequiredActor(NpcId.Thomas, flags: NpcInitializeFlags.DoNotActivate);
            // Restores the state Go changed, in any order, since these calls don't depend on each
            // other.
            thomas.RemoveAnimationOverload();
            thomas.SetFacing(Direction.Down);
            thomas.SetPosition(FetchRequiredAnchor("before-work"));
            thomas.RemoveOverrideOnSpeakAnimation();
            FetchRequiredTarget("chair").Activate();
        }

        public ThomasWorkFromHomeRoutine()
        {
        }
    }
}
