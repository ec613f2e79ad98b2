using Bang.Entities;
using Bang.StateMachines;
using Murder.Helpers;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using System.Collections.Generic;

#nullable enable

namespace Road.StateMachines;

// Jacques delivered something from the ship and is about to work at Sellmart.
// He walks to PathfindingNode(Home) and idles along down. No animation is played, DialogueNode respond with a blank "normal" face.
// Jacques has no other behavior in this state.

[ImplementationStatus(ImplementationStatusFlags.NotImplemented)]
public class JacquesShipToSellmartRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        // Walks to Home only when on camera, otherwise snaps there, so the end state is the same
        // either way.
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

        // Facing is set after both branches so a teleported actor also ends up facing down.
        actor.SetFacing(Direction.Down);

        // Nothing else happens in this state, so the coroutine just idles.
        while (true)
            yield return Wait.NextFrame;
    }

    protected override void Skip()
    {
        // Skip nothing, there's no reveal for this state.
    }
}
