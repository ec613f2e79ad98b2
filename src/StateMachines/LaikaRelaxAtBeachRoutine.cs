using Bang.Entities;
using Bang.StateMachines;
using Murder.Core.Ai;
using Murder.Helpers;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using System.Collections.Generic;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.NotImplemented)]
public class LaikaRelaxAtBeachRoutine : RoutineStateMachine
{
    /// <summary>
    /// Walks Laika to "work-1" in a straight line, faces her up, and then idles there.
    /// </summary>
    protected override IEnumerator<Wait> Go()
    {
        var laika = FetchRequiredActor(NpcId.Laika, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Go));
        laika.SetPathfind(FetchRequiredAnchor("work-1", nameof(Go)), PathfindAlgorithmKind.Direct);
        while (laika.IsMoving())
        {
            yield return Wait.NextFrame;
        }
        laika.SetFacing(Direction.Up);
        // Holds the state open; there is nothing after arrival, so Skip has nothing to undo.
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void Skip()
    {
    }
}
