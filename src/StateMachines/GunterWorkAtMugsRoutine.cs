/*
 * Brings Gunter to the Work anchor, loops the bar overload and enables his Bar interaction. It
 * also opens the building and unlocks his job, then idles in Stay. There is no interaction wait
 * and no RecordPlayed here. Skip undoes each change and steps him off Work if he is near it.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder.Core.Ai;
using Murder.Helpers;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using Road.Messages;
using Murder.Services;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.Implemented)]
public class GunterWorkAtMugsRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        Entity gunter = FetchRequiredActor(NpcId.Gunter, ClothesKind.None, NpcInitializeFlags.DoNotActivate);

        // Walks when in camera; otherwise he is placed on Work directly.
        if (gunter.HasInCamera())
        {
            gunter.SetPathfind(FetchRequiredAnchor("Work"));
            while (gunter.IsMoving())
            {
                yield return Wait.NextFrame;
            }
        }
        else
        {
            gunter.SetGlobalPosition(FetchRequiredAnchor("Work"));
        }
        gunter.PlayAnimationOverload("bar", AnimationOverloadProperties.IgnoreProgress | AnimationOverloadProperties.Loop, 0);

        gunter.TryFetchChild("Interaction")?.TryFetchChild("Bar")?.Activate();

        // Here the door opens after Gunter is in place; the after-bridge routine opens it first.
        Entity building = FetchRequiredTarget("door");
        building.SendToggleBuildingMessage(true);

        // Skip calls LockJob to reverse this.
        SaveServices.GetOrCreateSave().UnlockJob(NpcId.Gunter);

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

        gunter.TryFetchChild("Interaction")?.TryFetchChild("Bar")?.Deactivate();

        gunter.RemoveAnimationOverload();
        // Moves to out-work only when near Work; facing down is set either way.
        if (IsNear(gunter, "Work"))
        {
            gunter.SetPosition(FetchRequiredAnchor("out-work"));
        }

        gunter.SetFacing(Direction.Down);

        SaveServices.GetOrCreateSave().LockJob(NpcId.Gunter);

        FetchRequiredTarget("door").SendToggleBuildingMessage(false);
    }
}
