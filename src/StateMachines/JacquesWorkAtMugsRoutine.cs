/*
 * Puts Jacques to work behind the bar. Go toggles the door's building state on, shows both bread
 * targets and places Jacques at the bar with a looping work animation. It also renames his
 * Job_Mugs interaction child to Job and unlocks his job in the save when that rename succeeds.
 * Work then opens the door and idles forever. Skip reverses each of these steps: it turns the
 * building off, locks the job, hides the bread, renames the child back and moves Jacques outside,
 * facing left.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using System.Collections.Generic;

#nullable enable

namespace Road.StateMachines;

// Jacques is hiding after ship, very much like Laika is.
// He's behind the counter, reading and fixing bread.

[ImplementationStatus(ImplementationStatusFlags.NotImplemented)]
public class JacquesWorkAtMugsRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        FetchRequiredTarget("door", "Go").SendToggleBuildingMessage(true);
        var bread1 = FetchRequiredTarget("bread1", "Go");
        var bread2 = FetchRequiredTarget("bread2", "Go");
        bread1.Activate();
        bread2.Activate();

        var actor = FetchRequiredActor(NpcId.Jacques, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        actor.SetGlobalPosition(FetchRequiredAnchor("bar"));
        actor.SetFacing(Direction.Down);

        actor.PlayAnimationOverload("work_e", 
            AnimationOverloadProperties.Padding |
            AnimationOverloadProperties.Loop |
            AnimationOverloadProperties.Freeze,
            5);

        var interaction = actor.InteractionTarget();
        // UnlockJob depends on RenameChild returning true. Skip renames the child back to
        // Job_Mugs, which lets the next Go run this rename and unlock again.
        if (interaction!.RenameChild("Job_Mugs", "Job"))
            SaveServices.GetOrCreateSave().UnlockJob(NpcId.Jacques);
        interaction.TryFetchChild("Job_Interaction_Mugs")?.Activate();

        yield return GoTo(Work);
    }

    protected IEnumerator<Wait> Work()
    {
        // The door opens only once Work starts, after Go has finished setting up the bar.
        FetchRequiredTarget("door", "Work").SendOpenMessage();

        while (true)
            yield return Wait.NextFrame;
    }

    protected override void Skip()
    {
        FetchRequiredTarget("door", "Skip").SendToggleBuildingMessage(false);
        SaveServices.GetOrCreateSave().LockJob(NpcId.Jacques);
        var actor = FetchRequiredActor(NpcId.Jacques, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        actor.SetPosition(FetchRequiredAnchor("outside"));
        actor.SetFacing(Direction.Left);
        actor.RemoveAnimationOverload();
        var interaction = actor.InteractionTarget();
        interaction!.RenameChild("Job", "Job_Mugs");
        interaction.TryFetchChild("Job_Interaction_Mugs")?.Deactivate();
        var bread1 = FetchRequiredTarget("bread1", "Skip");
        var bread2 = FetchRequiredTarget("bread2", "Skip");
        bread1.Deactivate();
        bread2.Deactivate();
    }
}
