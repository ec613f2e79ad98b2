/*
 * Walks Monica and Jacques to their own anchors at the same time using A*, turns each to face down
 * once that one has arrived, then idles forever in Work. Skip does nothing.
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
public class JacquesWorkWithMonicaRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        var monica = FetchRequiredActor(NpcId.Monica, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        var jacques = FetchRequiredActor(NpcId.Jacques, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        
        jacques.SetPathfind(FetchRequiredAnchor("jacques"), PathfindAlgorithmKind.Astar);
        monica.SetPathfind(FetchRequiredAnchor("monica"), PathfindAlgorithmKind.Astar);

        // Monica is awaited first. If Jacques has already arrived by then, his loop below ends at
        // once; otherwise Monica turns to face down before Jacques stops.
        while (RoadEntityServices.IsMoving(monica))
            yield return Wait.NextFrame;
        monica.SetFacing(Direction.Down);

        while (RoadEntityServices.IsMoving(jacques))
            yield return Wait.NextFrame;
        jacques.SetFacing(Direction.Down);

        yield return GoTo(Work);
    }

    protected IEnumerator<Wait> Work()
    {
        while (true)
            yield return Wait.NextFrame;
    }

    protected override void Skip()
    {
    }
}
