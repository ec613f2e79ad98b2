/*
 * Holds Helena until the door's "Sign" child is no longer active, then sends her to "notes" and
 * loops a notes animation. If the sign is active at the start, she first waits at "outside" facing
 * down. After the sign turns off she waits one second and for her busy state to clear. Shop then
 * repeats "notes_s", waiting for each AnimationCompleteMessage followed by a random pause. Skip
 * stops her and puts her at "across_bridge".
 */
using System.Collections.Generic;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder.Assets;
using Murder.Core.Ai;
using Murder.Services;
using static Murder.Services.EntityServices;
using Murder.Diagnostics;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using Road.StateMachines;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.Implemented)]
public class HelenaGoToSellMartRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        var helena = FetchRequiredActor(NpcId.Helena, flags: NpcInitializeFlags.DoNotActivate);

        var door = this.FetchRequiredTarget("door");

        var sign = FetchRequiredChild(door, "Sign");

        // When the sign is already inactive, the walk to "outside" is skipped and the wait below
        // ends at once.
        if (sign.IsActive)
        {
            helena.SetPathfind(FetchRequiredAnchor("outside"));

            while (helena.IsMoving())
            {
                yield return Wait.NextFrame;
            }

            helena.SetFacing(Murder.Helpers.Direction.Down);
        }

        while (sign.IsActive)
        {
            yield return Wait.NextFrame;
        }

        yield return Wait.ForSeconds(1);

        // Leaves only once she is no longer busy, so the walk to "notes" does not start mid-task.
        while (helena.HasBusy())
        {
            yield return Wait.NextFrame;
        }

        helena.SetPathfind(FetchRequiredAnchor("notes"));

        while (helena.IsMoving())
        {
            yield return Wait.NextFrame;
        }

        helena.SetFacing(Murder.Helpers.Direction.Down);

        yield return GoTo(Shop);
    }

    protected IEnumerator<Wait> Shop()
    {
        var helena = FetchRequiredActor(NpcId.Helena, flags: NpcInitializeFlags.DoNotActivate);

        while (true)
        {
            EntityServices.PlayAnimationOverload(helena, "notes_s", AnimationOverloadProperties.Loop);

            yield return Wait.ForMessage<Murder.Messages.AnimationCompleteMessage>(helena);

            // The pause in seconds comes from Next(5, 10), a random whole number.
            yield return Wait.ForSeconds(Murder.Game.Random.Next(5, 10));
        }
    }

    /// <summary>
    /// Skip places her at "across_bridge", not at "notes", and clears any movement and overload.
    /// </summary>
    protected override void Skip()
    {
        var helena = FetchRequiredActor(NpcId.Helena, flags: NpcInitializeFlags.DoNotActivate);

        helena.StopMoving();

        helena.SetPosition(FetchRequiredAnchor("across_bridge"));

        helena.SetFacing(Murder.Helpers.Direction.Down);

        helena.RemoveAnimationOverload();
    }
}
