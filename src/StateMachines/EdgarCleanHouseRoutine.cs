/*
 * Puts Edgar at the "Home" anchor facing down, then idles one frame at a time without end. When he
 * is in camera he walks there with A* pathfinding. Otherwise he is placed there at once, so no
 * walk happens off-screen. Skip does nothing, so he keeps whatever position he has reached.
 */
using System.Collections.Generic;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.NotImplemented)]
public class EdgarCleanHouseRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        Entity actor = FetchRequiredActor(NpcId.Edgar, flags: NpcInitializeFlags.DoNotActivate);
        
        if (actor.HasInCamera())
        {
            actor.SetPathfind(FetchRequiredAnchor("Home"), Murder.Core.Ai.PathfindAlgorithmKind.Astar);
            while (RoadEntityServices.IsMoving(actor))
            {
                yield return Wait.NextFrame;
            }
        }
        else
        {
            actor.SetGlobalPosition(FetchRequiredAnchor("Home"));
        }

        actor.SetFacing(Direction.Down);

        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void Skip()
    { }
}
