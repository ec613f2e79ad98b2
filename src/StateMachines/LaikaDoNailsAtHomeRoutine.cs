/*
 * Go disables the bed's Interaction child, walks Laika to bed-before, faces her up and pauses one
 * second. DoNails then places her on the nails anchor with a looping animation held forever. Skip
 * re-enables that Interaction child and returns her to bed-before facing down, with the animation
 * cleared.
 */
using Bang.Entities;
using Bang.StateMachines;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using System.Collections.Generic;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;

#nullable enable

namespace Road.StateMachines;

// Laika walks to PathfindingNode(bed-before) and does her nails as shown in her bed.

[ImplementationStatus(ImplementationStatusFlags.Implemented)]
public class LaikaDoNailsAtHomeRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        // The bed's interaction stays off for the whole routine, and only Skip turns it back on.
        FetchRequiredTarget("bed", "Go").TryFetchChild("Interaction")?.Deactivate();

        var actor = FetchRequiredActor(NpcId.Laika, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        actor.SetPathfind(FetchRequiredAnchor("bed-before"));

        while (RoadEntityServices.IsMoving(actor))
            yield return Wait.NextFrame;

        actor.SetFacing(Direction.Up);
        yield return Wait.ForSeconds(1f);

        yield return GoTo(DoNails);
    }
    
    protected IEnumerator<Wait> DoNails()
    {
        var actor = FetchRequiredActor(NpcId.Laika, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        // She is moved directly onto the nails spot, not walked there.
        actor.SetPosition(FetchRequiredAnchor("nails"));

        EntityServices.PlayAnimationOverload(actor, "nails",
            AnimationOverloadProperties.Loop |
            AnimationOverloadProperties.Freeze |
            AnimationOverloadProperties.Interruptable);

        // This loop never finishes, so she stays in the nails pose for as long as this state runs.
        while (true)
            yield return Wait.NextFrame;
    }

    protected override void Skip()
    {
        FetchRequiredTarget("bed", "Skip").TryFetchChild("Interaction")?.Activate();

        var actor = FetchRequiredActor(NpcId.Laika, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        actor.SetGlobalPosition(FetchRequiredAnchor("bed-before"));
        actor.SetFacing(Direction.Down);
        actor.RemoveAnimationOverload();
    }
}
