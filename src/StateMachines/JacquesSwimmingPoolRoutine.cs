/*
 * Sends Jacques to the Home anchor, walking there when he is in camera and placing him there
 * directly otherwise, then faces him down and idles forever. Skip changes nothing.
 */
using Bang.StateMachines;
using Murder.Helpers;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using System.Collections.Generic;
using Bang.Entities;

#nullable enable

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.NotImplemented)]
public class JacquesSwimmingPoolRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        var actor = FetchRequiredActor(NpcId.Jacques, ClothesKind.None, NpcInitializeFlags.DoNotActivate);

        if (actor.HasInCamera())
        {
            actor.SetPathfind(FetchRequiredAnchor("Home"));

            while (RoadEntityServices.IsMoving(actor))
                yield return Wait.NextFrame;
        }
        else
        {
            actor.SetGlobalPosition(FetchRequiredAnchor("Home"));
        }

        actor.SetFacing(Direction.Down);
        
        // This loop never ends, so Jacques stays at Home facing down for as long as this state
        // runs.
        while (true)
            yield return Wait.NextFrame;
    }

    protected override void Skip()
    {
        // Skip nothing, there's no reveal for this state.
    }
}
