/*
 * Opens the building and places Gunter at Work with a looping bar overload. It also enables his
 * Bar interaction and unlocks his job. Work waits for one interaction with Bar, sets RecordPlayed
 * and idles. Skip reverses these changes, moves him outside and locks the job.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.Implemented)]
public class GunterWorkAtMugsRightAfterBridgeRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        Entity building = FetchRequiredTarget("door");
        building.SendToggleBuildingMessage(true);

        Entity gunter = FetchRequiredActor(NpcId.Gunter, ClothesKind.None, NpcInitializeFlags.DoNotActivate);

        // No pathfinding: Gunter is placed at Work at once, in camera or not.
        gunter.SetPosition(FetchRequiredAnchor("Work"));
        gunter.SetFacing(Direction.Down);

        gunter.PlayAnimationOverload("bar", AnimationOverloadProperties.IgnoreProgress | AnimationOverloadProperties.Loop, 0);

        // Bar sits under Gunter's Interaction child; if either is missing, nothing is activated.
        Entity? barInteraction = gunter.TryFetchChild("Interaction")?.TryFetchChild("Bar");
        barInteraction?.Activate();

        SaveServices.GetOrCreateSave().UnlockJob(NpcId.Gunter);

        yield return GoTo(Work);
    }


    protected IEnumerator<Wait> Work()
    {
        // Work looks up Bar through InteractionTarget() rather than the Interaction child used in
        // Go and Skip.
        Entity? barInteraction = FetchRequiredActor(NpcId.Gunter, ClothesKind.None, NpcInitializeFlags.DoNotActivate).InteractionTarget().TryFetchChild("Bar");

        // If Bar is not found, RecordPlayed is set with no wait.
        if (barInteraction is not null)
        {
            // Wait for the player to interact
            yield return Wait.ForMessage<InteractMessage>(barInteraction);
        }

        // Set once, after the first interaction; the loop below never touches it.
        RecordPlayed = true;

        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void Skip()
    {
        Entity gunter = FetchRequiredActor(NpcId.Gunter, ClothesKind.None, NpcInitializeFlags.DoNotActivate);

        gunter.RemoveAnimationOverload();
        gunter.TryFetchChild("Interaction")?.TryFetchChild("Bar")?.Deactivate();
        gunter.SetPosition(FetchRequiredAnchor("outside"));
        gunter.SetFacing(Direction.Left);

        // Reverses the UnlockJob from Go.
        SaveServices.GetOrCreateSave().LockJob(NpcId.Gunter);

        FetchRequiredTarget("door").SendToggleBuildingMessage(false);
    }
}
