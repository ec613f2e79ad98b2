/*
 * Moves Aurora by A* pathfinding to the Cook1 anchor, faces her up, then hands control to the Cook
 * state. Cook loops forever, walking between Cook0 and Cook1 and pausing at each for a random
 * number of seconds. Each state fetches the actor and anchors itself instead of sharing fields, so
 * Cook needs nothing from Go's locals. Skip does nothing, so skipping leaves Aurora wherever she
 * stands.
 */
using System.Collections.Generic;
using Bang.Components;
using Bang.StateMachines;
using Murder.Core.Ai;
using Murder.Diagnostics;
using Murder.Helpers;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using Murder;
using Bang.Entities;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.ImplementedButNoArt)]
public class AuroraCookInTheMorningRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        var actor = FetchRequiredActor(NpcId.Aurora, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        var cook1Position = FetchRequiredAnchor("Cook1");
        actor.SetPathfind(cook1Position, PathfindAlgorithmKind.Astar);
        // Polls IsMoving once per frame, so the facing change and the state switch wait until the
        // path is walked.
        while (actor.IsMoving())
            yield return Wait.NextFrame;

        actor.SetFacing(Direction.Up);
        yield return GoTo(Cook);
    }

    protected IEnumerator<Wait> Cook()
    {
        var actor = FetchRequiredActor(NpcId.Aurora, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        var cook1 = FetchRequiredAnchor("Cook1");
        var cook0 = FetchRequiredAnchor("Cook0");
        // The loop has no exit; the routine only stops when the state machine itself is stopped or
        // replaced.
        while (true)
        {
            actor.SetPathfind(cook0, PathfindAlgorithmKind.Astar);
            while (actor.IsMoving())
                yield return Wait.NextFrame;
        
            actor.SetFacing(Direction.Up);
            // Game.Random.Next draws a fresh whole number of seconds from the two bounds on every
            // visit, so the pauses vary.
            yield return Wait.ForSeconds(Game.Random.Next(7, 14)); // cook a lil
        
            actor.SetPathfind(cook1, PathfindAlgorithmKind.Astar);
            while (actor.IsMoving())
                yield return Wait.NextFrame;
        
            actor.SetFacing(Direction.Up);
            yield return Wait.ForSeconds(Game.Random.Next(7, 14));
        }
    }

    protected override void Skip()
    { }
}
