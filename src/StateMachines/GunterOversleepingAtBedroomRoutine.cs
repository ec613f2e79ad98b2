/*
 * Gunter reaches the bed anchor and is deactivated. The bed target then plays "gunther" with its
 * Interaction child hidden and Sleep shown. Skip reverses each change by playing "empty", swapping
 * the children back and reactivating Gunter.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder.Core.Ai;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Diagnostics;
using Road.Services;
using Road.Core;

namespace Road.StateMachines;


[ImplementationStatus(ImplementationStatusFlags.Implemented)]
public class GunterOversleepingAtBedroomRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        Entity gunter = FetchRequiredActor(NpcId.Gunter, ClothesKind.None, NpcInitializeFlags.DoNotActivate);

        if (gunter.HasInCamera())
        {
            gunter.SetPathfind(FetchRequiredAnchor("bed"));
            while (gunter.IsMoving())
            {
                yield return Wait.NextFrame;
            }
        }
        else
        {
            gunter.SetGlobalPosition(FetchRequiredAnchor("bed"));
        }

        gunter.SetFacing(Direction.Down);

        // Once he is deactivated, only the bed's own animation shows him.
        gunter.Deactivate();

        Entity bed = FetchRequiredTarget("bed");
        bed.PlaySpriteAnimation(["gunther"]);

        // Null-conditional calls skip a missing child.
        bed.TryFetchChild("Interaction")?.Deactivate();
        bed.TryFetchChild("Sleep")?.Activate();

        yield return GoTo(Stay);
    }

    protected IEnumerator<Wait> Stay()
    {
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    /// <summary>
    /// Reactivates Gunter and resets the bed whether or not Go got that far.
    /// </summary>
    protected override void Skip()
    {
        Entity bed = FetchRequiredTarget("bed");
        bed.PlaySpriteAnimation(["empty"]);

        bed.TryFetchChild("Interaction")?.Activate();
        bed.TryFetchChild("Sleep")?.Deactivate();

        Entity gunter = FetchRequiredActor(NpcId.Gunter, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        gunter.RemoveAnimationOverload();
        gunter.Activate();
    }
}
