using Bang.Entities;
using Bang.StateMachines;
using Murder.Helpers;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using System.Collections.Generic;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.NotImplemented)]
public class MonicaBathtubRoutine : RoutineStateMachine
{
    /// <summary>
    /// Teleports Monica to the "Garden" anchor in global coordinates, faces her down, then yields a
    /// frame at a time forever so the state never ends on its own. Skip makes no changes.
    /// </summary>
    protected override IEnumerator<Wait> Go()
    {
        var monica = FetchRequiredActor(NpcId.Monica, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Go));

        monica.SetGlobalPosition(FetchRequiredAnchor("Garden", nameof(Go)));
        monica.SetFacing(Direction.Down);

        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void Skip()
    {
    }
}
