/*
 * Waits two seconds, walks Aurora by A* pathfinding to Stair1 and then directly to Stair2, and
 * faces her up. It then fades her out, deactivates her and idles. Skip reaches the same end state
 * without the walk: Aurora is inactive, with alpha and fade cleared. However, Skip places her at
 * Stair1 facing left rather than at Stair2.
 */
using System.Collections.Generic;
using Bang.StateMachines;
using Murder.Core.Ai;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using Bang.Entities;
using Murder;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.Implemented)]
public class AuroraGoToBedroomRoutine : RoutineStateMachine
{
    /// <summary>
    /// Overridden to false here, while the other routines in this set keep the base class value.
    /// </summary>
    protected override bool ActivateOnStart => false;

    protected override IEnumerator<Wait> Go()
    {
        var actor = FetchRequiredActor(NpcId.Aurora, ClothesKind.None, NpcInitializeFlags.DoNotActivate);

        yield return Wait.ForSeconds(2f);
        
        actor.SetPathfind(FetchRequiredAnchor("Stair1"), PathfindAlgorithmKind.Astar);
        while (actor.IsMoving())
            yield return Wait.NextFrame;
        
        // The last leg uses SetMoveTo rather than pathfinding, so the Stair1 to Stair2 step is a
        // straight move with no A* routing.
        actor.SetMoveTo(FetchRequiredAnchor("Stair2"));
        while (actor.IsMoving())
            yield return Wait.NextFrame;
        
        actor.SetFacing(Direction.Up);

        actor.SetFadeTransition(0.5f, 1f, 0f);
        // The wait uses the same 0.5 as the first fade argument, so Deactivate runs only after the
        // fade has had that long to play.
        yield return Wait.ForSeconds(0.5f);
        actor.Deactivate();
        // Alpha and the fade transition are cleared after deactivation so no leftover fade state
        // stays on the entity.
        actor.RemoveAlpha();
        actor.RemoveFadeTransition();

        // Idles so the state machine keeps running after Aurora is gone.
        while (true)
            yield return Wait.NextFrame;
    }

    protected override void Skip()
    {
        var actor = FetchRequiredActor(NpcId.Aurora, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        actor.Deactivate();
        actor.SetGlobalPosition(FetchRequiredAnchor("Stair1"));
        actor.SetFacing(Direction.Left);
        actor.RemoveAlpha();
        actor.RemoveFadeTransition();
    }
}
