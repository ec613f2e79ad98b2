/*
 * Keeps Cosmo hidden in the garage. The "door" target is sent a toggle-building message with true,
 * and Cosmo faces left playing "fixing" as an overload that has no automatic end and can't be
 * interrupted; Go then waits one frame at a time without end. Work repeats the same setup as its
 * own state. Skip removes the overload and places him at the "outside" anchor.
 */
using System.Collections.Generic;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Services;
using Murder.Helpers;

using Road.Diagnostics;
using Road.Assets;
using Road.Core;
using Road.Services;
using Road.Components;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.Implemented)]
public class CosmoWorkAtTheGarageRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        // Close the house so that he is not visible
        Entity door = FetchRequiredTarget("door");
        door.SendToggleBuildingMessage(true);

        // The Cosmo has this in his garage
        Entity actor = FetchRequiredActor(NpcId.Cosmo, flags: NpcInitializeFlags.DoNotActivate);
        actor.SetFacing(Direction.Left);
        // The two flags are combined with | into a single properties value;
        // RemoveAnimationOverload in Skip is the call that clears this overload.
        actor.PlayAnimationOverload("fixing", properties: AnimationOverloadProperties.DoesntHaveAutomaticEnd | AnimationOverloadProperties.CantBeInterrupted);

        // This should be OutOfFrameWait forever
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected IEnumerator<Wait> Work()
    {
        // Close the house so that he is not visible
        FetchRequiredTarget("door").SendToggleBuildingMessage(true);

        Entity cosmo = FetchRequiredActor(NpcId.Cosmo, flags: NpcInitializeFlags.DoNotActivate);
        cosmo.SetFacing(Direction.Left);
        cosmo.PlayAnimationOverload("fixing", properties: AnimationOverloadProperties.DoesntHaveAutomaticEnd | AnimationOverloadProperties.CantBeInterrupted);

        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void Skip()
    {
        Entity cosmo = FetchRequiredActor(NpcId.Cosmo, flags: NpcInitializeFlags.DoNotActivate);
        cosmo.RemoveAnimationOverload();
        cosmo.SetPosition(FetchRequiredAnchor("outside"));
    }
}
