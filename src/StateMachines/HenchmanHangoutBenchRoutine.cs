/*
 * Activates the jetski target, brings the henchman to the bench anchor and then parks him in an
 * endless idle state. Go walks him there by A* when he has the in-camera component and otherwise
 * places him directly. Both branches end at the bench, playing the idle overload and facing down.
 * Skip deactivates both the jetski and the henchman.
 */
using System.Collections.Generic;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Assets;
using Murder.Components;
using Murder.Core.Ai;
using Murder.Helpers;
using Murder.Services;
using Road.Diagnostics;
using Road.Services;
using Road.StateMachines;

namespace Road.StateMachines
{
    [ImplementationStatus(ImplementationStatusFlags.ImplementedButNoArt)]
    public class HenchmanHangoutBenchRoutine : RoutineStateMachine
    {
        protected override IEnumerator<Wait> Go()
        {
            Entity jetski = FetchRequiredTarget("jetski", "Go");
            jetski.Activate();
            // The jetski's activate-on-start component is removed right after it is activated.
            // Skip deactivates the jetski again.
            jetski.RemoveActivateOnStart();
            
            Entity man = FetchRequiredActor(Road.Core.NpcId.Henchman, Road.Assets.ClothesKind.None, NpcInitializeFlags.DoNotActivate, "Go");
            
            // Walks only when the in-camera component is present. Otherwise the wait loop is
            // skipped and he is at the bench in the same frame.
            if (man.HasInCamera())
            {
                man.SetPathfind(FetchRequiredAnchor("bench", "Go"), PathfindAlgorithmKind.Astar);

                while (RoadEntityServices.IsMoving(man))
                   yield return Wait.NextFrame;
            }
            else
            {
                man.SetPosition(FetchRequiredAnchor("bench", "Go"));
            }
            man.PlayAnimationOverload("idle");
            man.SetFacing(Direction.Down);
            yield return GoTo(Hangout);
        }

        protected IEnumerator<Wait> Hangout()
        {
            // Hangout never finishes on its own, so the routine only leaves it from outside, and
            // Skip then resets the jetski and the henchman.
            while (true)
            {
                yield return Wait.NextFrame;
            }
        }

        protected override void Skip()
        {
            FetchRequiredTarget("jetski", "Skip").Deactivate();
            Entity man = FetchRequiredActor(Road.Core.NpcId.Henchman, Road.Assets.ClothesKind.None, NpcInitializeFlags.DoNotActivate, "Skip");
            man.RemoveAnimationOverload();
            man.Deactivate();
        }
    }
}
