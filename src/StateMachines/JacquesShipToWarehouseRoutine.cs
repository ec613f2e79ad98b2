/*
 * Runs Jacques' crate-carrying loop. Go shows the outside-boxes target, opens the door and
 * disables the buzzer's button interaction, then hands control to Work, which cycles forever
 * between the pick-boxes and dispatch anchors. The carried crate exists only as a swap of the
 * agent sprite's idle and walk prefixes, so each cycle must swap back before the next walk. Skip
 * undoes Go's three target changes and resets Jacques to the plain sprite at pick-boxes, facing
 * left.
 */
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

// Jacques is on a ship, awaiting a delivery.
// A crate is turned on fill the foreground.
// The door is open.
// Jacques lifts the crate, walks a bit, and puts the crate down on the good pile.
// He goes back to get another box.

[ImplementationStatus(ImplementationStatusFlags.Implemented)]
public class JacquesShipToWarehouseRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        FetchRequiredTarget("outside-boxes", "Go").Activate();
        FetchRequiredTarget("door", "Go").SendOpenMessage();
        FetchRequiredTarget("buzzer", "Go").SetDisableInteractOnButtonPress();

        yield return GoTo(Work);
    }

    protected IEnumerator<Wait> Work()
    {
        var actor = FetchRequiredActor(NpcId.Jacques, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        var pickBoxesPosition = FetchRequiredAnchor("pick-boxes");
        var dispatchPosition = FetchRequiredAnchor("dispatch");

        // Uses the casual-clothes sprite for Jacques and falls back to his current sprite when
        // none is returned. Both prefix swaps below start from this same base.
        var agentSprite = RoadEntityServices.GetAgentSpriteForNpc(NpcId.Jacques, ClothesKind.Casual) ?? actor.GetAgentSprite();

        while (true)
        {
            actor.SetPathfind(pickBoxesPosition);
            while (RoadEntityServices.IsMoving(actor))
                yield return Wait.NextFrame;

            actor.SetFacing(Direction.Left);
            // One cycle waits 3 + 2 + 2 = 7 seconds in total, plus the time for the two walks.
            yield return Wait.ForSeconds(3f);

            actor.SetAgentSprite(agentSprite.WithIdleAndWalkPrefix("crate_idle_", "crate_walk_"));

            yield return Wait.ForSeconds(2f); // pick up the box

            actor.SetPathfind(dispatchPosition);
            while (RoadEntityServices.IsMoving(actor))
                yield return Wait.NextFrame;

            actor.SetFacing(Direction.Up);
            yield return Wait.ForSeconds(2); // drops the box

            actor.SetAgentSprite(agentSprite.WithIdleAndWalkPrefix("idle_", "walk_"));
        }
    }

    protected override void Skip()
    {
        FetchRequiredTarget("door", "Skip"). SendCloseMessage();
        FetchRequiredTarget("buzzer", "Skip").RemoveDisableInteractOnButtonPress();
        FetchRequiredTarget("outside-boxes", "Skip").Deactivate();

        var actor = FetchRequiredActor(NpcId.Jacques, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        var agentSprite = RoadEntityServices.GetAgentSpriteForNpc(NpcId.Jacques, ClothesKind.Casual) ?? actor.GetAgentSprite();
        actor.SetAgentSprite(agentSprite.WithIdleAndWalkPrefix("idle_", "walk_"));
        actor.RemoveAnimationOverload();
        // Skip leaves him at pick-boxes facing left, the same spot and facing each Work cycle
        // reaches before it picks up a crate.
        actor.SetPosition(FetchRequiredAnchor("pick-boxes"));
        actor.SetFacing(Direction.Left);
    }
}
