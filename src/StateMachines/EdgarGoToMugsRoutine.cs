/*
 * Sends Edgar to the "Home" anchor and turns him down, then idles each frame without end. He walks
 * there with A* pathfinding only while he is in camera; out of camera he is moved onto the anchor
 * at once, skipping the walk. Skip does nothing and leaves his position as it is.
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
public class EdgarGoToMugsRoutine : RoutineStateMachine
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
