/*
 * Walks Jacques through opening Sellmart as a chain of states. Go walks him to the open anchor
 * facing up. OpenDoor waits a second, opens the door, waits another second and starts his walk to
 * work. PrepareToWork waits for that walk to end before it moves him onto the work-balcon anchor,
 * changes his sprite's sort offset and renames his Job_Sellmart child to Job, unlocking the job
 * when the rename succeeds. Work then idles forever. Skip closes the door, locks the job, switches
 * him to casual clothes at open facing down and renames the child back.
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

// Jacques is in front of the sellmart.
// He stands up, walks to the door and opens it then walks to working position and start is job there.

[ImplementationStatus(ImplementationStatusFlags.ImplementedButNoArt)]
public class JacquesWorkAtSellmartRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        var jacques = FetchRequiredActor(NpcId.Jacques, ClothesKind.None, NpcInitializeFlags.DoNotActivate);

        jacques.SetPathfind(FetchRequiredAnchor("open"));
        while (RoadEntityServices.IsMoving(jacques))
            yield return Wait.NextFrame;

        jacques.SetFacing(Direction.Up);

        yield return GoTo(OpenDoor);
    }

    protected IEnumerator<Wait> OpenDoor()
    {
        yield return Wait.ForSeconds(1);

        FetchRequiredTarget("door", "OpenDoor").SendOpenMessage();

        yield return Wait.ForSeconds(1);

        var jacques = FetchRequiredActor(NpcId.Jacques, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        // The pathfind starts here but is not awaited here. PrepareToWork polls IsMoving to wait
        // for it to finish.
        jacques.SetPathfind(FetchRequiredAnchor("work"));

        yield return GoTo(PrepareToWork);
    }

    protected IEnumerator<Wait> PrepareToWork()
    {
        var jacques = FetchRequiredActor(NpcId.Jacques, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        while (RoadEntityServices.IsMoving(jacques))
            yield return Wait.NextFrame;

        jacques.SetFacing(Direction.Down);

        yield return Wait.ForSeconds(0.5f);

        jacques.SetPosition(FetchRequiredAnchor("work-balcon"));

        var agentSprite = jacques.GetAgentSprite();
        // The offset is set on the fetched sprite and takes effect only when the sprite is passed
        // back to SetAgentSprite.
        agentSprite.YSortOffset = -7;
        jacques.SetAgentSprite(agentSprite);

        var interaction = jacques.InteractionTarget();
        if (interaction!.RenameChild("Job_Sellmart", "Job"))
            SaveServices.GetOrCreateSave().UnlockJob(NpcId.Jacques);

        yield return GoTo(Work);
    }

    protected IEnumerator<Wait> Work()
    {
        while (true)
            yield return Wait.NextFrame;
    }

    protected override void Skip()
    {
        FetchRequiredTarget("door", "Skip").SendCloseMessage();
        SaveServices.GetOrCreateSave().LockJob(NpcId.Jacques);
        var actor = FetchRequiredActor(NpcId.Jacques, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        actor.SetPosition(FetchRequiredAnchor("open"));
        actor.SetFacing(Direction.Down);
        actor.SwitchNpcClothes(World, NpcId.Jacques, ClothesKind.Casual);
        actor.InteractionTarget()!.RenameChild("Job", "Job_Sellmart");
    }
}
