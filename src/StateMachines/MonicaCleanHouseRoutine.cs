/*
 * Places the Monica actor at the "Garden" anchor facing down, then yields every frame without end,
 * so the routine never finishes by itself; Skip does nothing.
 */
using Bang.StateMachines;
using Bang;
using System.Collections.Generic;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using Bang.Entities;
using Murder.Helpers;
using Murder.Diagnostics;
using Murder.Utilities;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.NotImplemented)]
public class MonicaCleanHouseRoutine : RoutineStateMachine
{
    public MonicaCleanHouseRoutine()
    {
    }

    protected override IEnumerator<Wait> Go()
    {
        Entity monica = FetchRequiredActor(NpcId.Monica, flags: NpcInitializeFlags.DoNotActivate);
        monica.SetGlobalPosition(FetchRequiredAnchor("Garden"));
        monica.SetFacing(Direction.Down);

        // The endless wait keeps the routine running until something outside it stops it.
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void Skip()
    {
    }
}
