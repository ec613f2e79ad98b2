/*
 * Sends Helena to "p-sit-balcony", then HaveCoffee moves her onto "sit-balcony" with a looping
 * "coffee" animation. The stool's "Interaction" child is turned off while the routine runs. Skip
 * turns it back on and, if she is seated, moves her back to the approach spot.
 */
using System.Collections.Generic;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder.Assets;
using Murder.Core.Ai;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Murder.Core.Dialogs;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using Road.StateMachines;

namespace Road.StateMachines;

public class HelenaCoffeeAtMugsRoutine : RoutineStateMachine
{

    protected override IEnumerator<Wait> Go()
    {
        var helena = FetchRequiredActor(NpcId.Helena, flags: NpcInitializeFlags.DoNotActivate);

        // If the stool has no "Interaction" child, the null-conditional call does nothing.
        this.FetchRequiredTarget("stool").TryFetchChild("Interaction")?.Deactivate();

        helena.SetPathfind(FetchRequiredAnchor("p-sit-balcony"));

        while (helena.IsMoving())
        {
            yield return Wait.NextFrame;
        }

        helena.SetFacing(Murder.Helpers.Direction.DownRight);

        yield return GoTo(HaveCoffee);
    }

    protected IEnumerator<Wait> HaveCoffee()
    {
        var actor = FetchRequiredActor(NpcId.Helena, flags: NpcInitializeFlags.DoNotActivate);

        // She walks to the approach anchor first and is then placed directly on the seat anchor.
        actor.SetPosition(FetchRequiredAnchor("sit-balcony"));

        EntityServices.PlayAnimationOverload(actor, "coffee", AnimationOverloadProperties.Loop, 50);

        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void Skip()
    {
        var actor = FetchRequiredActor(NpcId.Helena, flags: NpcInitializeFlags.DoNotActivate);
        // Only when she is near the seat is she moved back and her animation overload removed; the
        // stool interaction is restored in every case.
        if (IsNear(actor, "sit-balcony"))
        {
            actor.SetPosition(FetchRequiredAnchor("p-sit-balcony"));

            actor.RemoveAnimationOverload();
        }

        this.FetchRequiredTarget("stool").TryFetchChild("Interaction")?.Activate();
    }
}
