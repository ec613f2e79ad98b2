/*
 * Walks Cosmo to the "Study" anchor, turns him down, waits half a second and then idles one frame
 * at a time without end. Skip only activates Cosmo and faces him down; his position is left as it
 * is.
 */
using System.Collections.Generic;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Helpers;
using Murder.Services;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.NotImplemented)]
public class CosmoVisitBeachWithTigelaRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        Entity actor = FetchRequiredActor(NpcId.Cosmo, flags: NpcInitializeFlags.DoNotActivate);
        actor.SetPathfind(FetchRequiredAnchor("Study"));
        while (RoadEntityServices.IsMoving(actor))
        {
            yield return Wait.NextFrame;
        }
        actor.SetFacing(Direction.Down);
        // No GoTo follows, so the routine stays in Go's loop.
        yield return Wait.ForSeconds(0.5f);
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void Skip()
    {
        Entity actor = FetchRequiredActor(NpcId.Cosmo, flags: NpcInitializeFlags.DoNotActivate);
        actor.Activate();
        actor.SetFacing(Direction.Down);
    }
}
