/*
 * Hides the chair's "Sit left" child and starts the Monica actor on an A* path to the "before-sit"
 * anchor. The Sit state waits for the walk to end, moves her onto the "sit" anchor with a seated
 * animation and no drop shadow, and then idles forever. Skip undoes this work: if a seated
 * overload is present it returns her to "before-sit", then it clears the overload and shadow flag
 * and re-activates "Sit left". Go, Sit and Skip each look up the actor and chair again rather than
 * sharing fields.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Services;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using System.Collections.Generic;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.Implemented)]
public class MonicaDrinkCoffeeOutsideRoutine : RoutineStateMachine
{
    public MonicaDrinkCoffeeOutsideRoutine()
    {
    }
    protected override IEnumerator<Wait> Go()
    {
        Entity monica = FetchRequiredActor(NpcId.Monica, flags: NpcInitializeFlags.DoNotActivate);
        Entity chair = FetchRequiredTarget("chair");
        // "Sit left" stays hidden while the actor uses the chair; Skip activates it again.
        Entity? child = chair.TryFetchChild("Sit left");
        if (child != null)
        {
            child.Deactivate();
        }
        monica.SetPathfind(FetchRequiredAnchor("before-sit"), Murder.Core.Ai.PathfindAlgorithmKind.Astar);
        // SetPathfind only starts the walk, so the Sit state polls IsMoving before seating her.
        yield return GoTo(Sit);
    }
    protected IEnumerator<Wait> Sit()
    {
        Entity monica = FetchRequiredActor(NpcId.Monica, flags: NpcInitializeFlags.DoNotActivate);
        while (monica.IsMoving())
        {
            yield return Wait.NextFrame;
        }
        monica.SetFacing(Direction.Down);
        // She pauses one second facing down before being placed on the seat.
        yield return Wait.ForSeconds(1);
        monica.SetPosition(FetchRequiredAnchor("sit"));
        EntityServices.PlayAnimationOverload(monica, "sit_bar");
        monica.SetDisableDropShadow();
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }
    protected override void Skip()
    {
        Entity monica = FetchRequiredActor(NpcId.Monica, flags: NpcInitializeFlags.DoNotActivate);
        // The overload tells whether she already sat down; only then is she moved off the seat to
        // "before-sit".
        if (monica.HasAnimationOverload())
        {
            monica.SetPosition(FetchRequiredAnchor("before-sit"));
            monica.SetFacing(Direction.Down);
        }
        monica.RemoveAnimationOverload();
        monica.RemoveDisableDropShadow();

        Entity chair = FetchRequiredTarget("chair");
        Entity? child = chair.TryFetchChild("Sit left");
        if (child != null)
        {
            child.Activate();
        }
    }
}
