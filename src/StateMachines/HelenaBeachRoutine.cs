/*
 * Walks Helena to the "Work" anchor, faces her down, then keeps the routine waiting one frame at a
 * time; Skip does nothing.
 */
using System.Collections.Generic;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder.Assets;
using static Murder.Services.EntityServices;
using Murder.Core.Ai;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using Road.StateMachines;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.NotImplemented)]
public class HelenaBeachRoutine : RoutineStateMachine
{

    protected override IEnumerator<Wait> Go()
    {
        var actor = FetchRequiredActor(NpcId.Helena, flags: NpcInitializeFlags.DoNotActivate);

        actor.SetPathfind(FetchRequiredAnchor("Work"));

        while (actor.IsMoving())
        {
            yield return Wait.NextFrame;
        }

        actor.SetFacing(Murder.Helpers.Direction.Down);

        // Go never returns from here, so no other state is entered.
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void Skip()
    {
    }
}
