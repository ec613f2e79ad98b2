/*
 * Walks Cosmo back and forth between the "Work1" and "Work2" anchors with A* pathfinding. He faces
 * right at Work1 and up at Work2, and at each stop he pauses a random whole number of seconds from
 * Game.Random.Next(7, 14). Both anchors are fetched once before the loop and reused on every lap.
 * Skip does nothing, so he stays wherever he is.
 */
using System.Collections.Generic;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Core.Ai;
using Murder.Helpers;
using Murder.Services;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;

namespace Road.StateMachines;

/// <summary>
/// Cosmo will go to an anchor called "Work1", and "Work2", wait for a number between 7 and 14 seconds
/// and go back to the other anchor.
/// </summary>
[ImplementationStatus(ImplementationStatusFlags.ImplementedButNoArt)]
public class CosmoWorkbenchRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        Entity actor = FetchRequiredActor(NpcId.Cosmo, flags: NpcInitializeFlags.DoNotActivate);
        var work1 = FetchRequiredAnchor("Work1");
        var work2 = FetchRequiredAnchor("Work2");

        while (true)
        {
            actor.SetPathfind(work1, PathfindAlgorithmKind.Astar);
            // Each leg polls every frame until movement stops, so the facing and the pause start
            // only once he has arrived.
            while (RoadEntityServices.IsMoving(actor))
            {
                yield return Wait.NextFrame;
            }
            actor.SetFacing(Direction.Right);
            yield return Wait.ForSeconds(Game.Random.Next(7, 14));

            actor.SetPathfind(work2, PathfindAlgorithmKind.Astar);
            while (RoadEntityServices.IsMoving(actor))
            {
                yield return Wait.NextFrame;
            }
            actor.SetFacing(Direction.Up);
            yield return Wait.ForSeconds(Game.Random.Next(7, 14));

        }
    }

    protected override void Skip()
    { }
}
