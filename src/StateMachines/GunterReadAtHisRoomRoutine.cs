/*
 * Hides the Sit child of the bean target, brings Gunter to Bedroom-sit facing down and loops
 * study_se, then idles in Stay. Skip clears the overload and shows Sit again.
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
public class GunterReadAtHisRoomRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        // Sit is turned off before Gunter starts moving, so it is already off while he walks.
        Entity jobTarget = FetchRequiredTarget("bean");
        jobTarget.TryFetchChild("Sit")?.Deactivate();

        Entity gunter = FetchRequiredActor(NpcId.Gunter, ClothesKind.None, NpcInitializeFlags.DoNotActivate);

        // In camera he walks to Bedroom-sit; otherwise he is placed there.
        if (gunter.HasInCamera())
        {
            gunter.SetPathfind(FetchRequiredAnchor("Bedroom-sit"));
            while (gunter.IsMoving())
            {
                yield return Wait.NextFrame;
            }
        }
        else
        {
            gunter.SetGlobalPosition(FetchRequiredAnchor("Bedroom-sit"));
        }

        gunter.SetFacing(Direction.Down);

        // Set once in Go and still playing through Stay, which changes nothing.
        gunter.PlayAnimationOverload("study_se", AnimationOverloadProperties.IgnoreProgress | AnimationOverloadProperties.Loop, 0);

        yield return GoTo(Stay);
    }

    protected IEnumerator<Wait> Stay()
    {
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void Skip()
    {
        Entity gunter = FetchRequiredActor(NpcId.Gunter, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        gunter.RemoveAnimationOverload();

        // Reactivates the Sit child that Go hid; a missing child is skipped.
        Entity jobTarget = FetchRequiredTarget("bean");
        jobTarget.TryFetchChild("Sit")?.Activate();
    }
}
