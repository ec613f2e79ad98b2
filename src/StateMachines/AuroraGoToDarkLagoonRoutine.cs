/*
 * Pathfinds Aurora with A* to the goal anchor, deactivates her on arrival, then idles forever.
 * Skip uses the nullable TryFetchRequiredActor, so when no actor comes back it does nothing.
 * Otherwise it deactivates her, places her at goal and faces her left.
 */
using System.Collections.Generic;
using Bang.StateMachines;
using Murder.Core.Ai;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using Bang.Entities;
using Murder;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.ImplementedButNoArt)]
public class AuroraGoToDarkLagoonRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        var actor = FetchRequiredActor(NpcId.Aurora, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        actor.SetPathfind(FetchRequiredAnchor("goal"), PathfindAlgorithmKind.Astar);

        while (actor.IsMoving())
            yield return Wait.NextFrame;

        actor.Deactivate();
        
        // Keeps the state machine alive after Aurora has been deactivated.
        while (true)
            yield return Wait.NextFrame;
    }

    protected override void Skip()
    {
        var actor = TryFetchRequiredActor(NpcId.Aurora, NpcInitializeFlags.DoNotActivate);
        actor?.Deactivate();
        actor?.SetGlobalPosition(FetchRequiredAnchor("goal"));
        actor?.SetFacing(Direction.Left);
    }
}
