/*
 * Walks Helena to the "Work" anchor, faces her down, then keeps the routine waiting one frame at a
 * time; Skip does nothing.
 */
using System.Collections.Generic;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder.Assets;
using Murder.Core.Ai;
using Murder.Diagnostics;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using Road.StateMachines;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.NotImplemented)]
public class HelenaSwimmingPracticeRoutine : RoutineStateMachine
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

        // Go never leaves this loop, so no further state follows.
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void Skip()
    {
    }
}
