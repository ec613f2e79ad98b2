/*
 * Puts Jacques into a seated reading pose. Go may first walk him to the b-sit anchor, then places
 * him on the sit anchor with a looping read animation and hands control to Read, which holds that
 * pose forever. The Sit child of the bag1 target stays deactivated while the routine runs, and
 * only Skip reactivates it. Skip also clears the animation and speech overrides and leaves him
 * standing at b-sit.
 */
using Bang.Entities;
using Bang.StateMachines;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using System.Collections.Generic;
using Murder.Core.Ai;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;

#nullable enable

namespace Road.StateMachines;

// Jacques sits and reads at home, and stands up and walks to PathfindingNode(b-sit) when RAGE walks in the building.

[ImplementationStatus(ImplementationStatusFlags.Implemented)]
public class JacquesReadAtHomeRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        FetchRequiredTarget("bag1", "Go").TryFetchChild("Sit")?.Deactivate();

        var jacques = FetchRequiredActor(NpcId.Jacques, ClothesKind.None, NpcInitializeFlags.DoNotActivate);

        // The walk to b-sit plays only when he is in camera. Off camera he is moved straight to
        // the sit spot below.
        if (jacques.HasInCamera())
        {
            jacques.SetPathfind(FetchRequiredAnchor("b-sit"));

            while (RoadEntityServices.IsMoving(jacques))
                yield return Wait.NextFrame;

            jacques.SetFacing(Direction.Down);
            yield return Wait.ForSeconds(0.5f);
        }

        jacques.SetGlobalPosition(FetchRequiredAnchor("sit"));
        EntityServices.PlayAnimationOverload(jacques, "sit_se_read",
            AnimationOverloadProperties.Loop |
            AnimationOverloadProperties.Freeze |
            AnimationOverloadProperties.Interruptable);

        yield return GoTo(Read);
    }

    /// <summary>
    /// Read repeats Go's placement and animation and adds the talking override, so the seated state
    /// holds even when Read is entered without Go's steps.
    /// </summary>
    protected IEnumerator<Wait> Read()
    {
        var jacques = FetchRequiredActor(NpcId.Jacques, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        jacques.SetGlobalPosition(FetchRequiredAnchor("sit"));
        EntityServices.PlayAnimationOverload(jacques, "sit_se_read",
            AnimationOverloadProperties.Loop |
            AnimationOverloadProperties.Freeze |
            AnimationOverloadProperties.Interruptable);
        jacques.SetOverrideOnSpeakAnimation("sit_se_read_talk", "sit_se_read_talk");

        while (true)
            yield return Wait.NextFrame;
    }

    protected override void Skip()
    {
        FetchRequiredTarget("bag1", "Skip").TryFetchChild("Sit")?.Activate();

        var jacques = FetchRequiredActor(NpcId.Jacques, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        jacques.RemoveAnimationOverload();
        jacques.RemoveOverrideOnSpeakAnimation();
        jacques.SetPosition(FetchRequiredAnchor("b-sit"));
    }
}
