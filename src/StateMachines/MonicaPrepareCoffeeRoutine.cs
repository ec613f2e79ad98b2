/*
 * Starts the Monica actor walking to the "prepare" anchor and hands over to Cook. Cook polls each
 * frame until she stops, turns her to face up and then yields forever. Skip does nothing.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Diagnostics;
using Murder.Services;
using Road.Diagnostics;
using Road.Services;
using System.Collections.Generic;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.ImplementedButNoArt)]
public class MonicaPrepareCoffeeRoutine : RoutineStateMachine
{
    public MonicaPrepareCoffeeRoutine()
    {
    }

    protected override IEnumerator<Wait> Go()
    {
        FetchRequiredActor(Core.NpcId.Monica, flags: Services.NpcInitializeFlags.DoNotActivate).SetPathfind(FetchRequiredAnchor("prepare"));
        // SetPathfind only starts the walk, so Cook waits on IsMoving before turning her.
        yield return GoTo(Cook);
    }

    protected IEnumerator<Wait> Cook()
    {
        Bang.Entities.Entity monica = FetchRequiredActor(Core.NpcId.Monica, flags: Services.NpcInitializeFlags.DoNotActivate);
        while (monica.IsMoving())
        {
            yield return Wait.NextFrame;
        }
        monica.SetFacing(Murder.Helpers.Direction.Up);

        // No step follows, so the routine stays here until it is stopped from outside.
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void Skip()
    {
    }
}
