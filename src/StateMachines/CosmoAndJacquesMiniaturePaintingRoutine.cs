/*
 * Pathfinds Cosmo with A* to the Study anchor, faces him down, waits half a second, then idles
 * forever. Skip activates Cosmo and faces him down but does not move him to Study, so a skipped
 * routine leaves him wherever he was.
 */
using System.Collections.Generic;
using Bang.Components;
using Bang.StateMachines;
using Murder;
using Murder.Core.Ai;
using Murder.Diagnostics;
using Murder.Helpers;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using Bang.Entities;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.NotImplemented)]
public class CosmoAndJacquesMiniaturePaintingRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        var actor = FetchRequiredActor(NpcId.Cosmo, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        actor.SetPathfind(FetchRequiredAnchor("Study"), PathfindAlgorithmKind.Astar);
        while (actor.IsMoving())
            yield return Wait.NextFrame;

        actor.SetFacing(Direction.Down);
        yield return Wait.ForSeconds(0.5f);
        
        // Idles so the state machine stays running with Cosmo in place.
        while (true)
            yield return Wait.NextFrame;
    }

    protected override void Skip()
    {
        var actor = FetchRequiredActor(NpcId.Cosmo, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        // The actor is fetched with DoNotActivate, so Activate is called explicitly; after a skip
        // Cosmo is active.
        actor.Activate();
        actor.SetFacing(Direction.Down);
    }
}
