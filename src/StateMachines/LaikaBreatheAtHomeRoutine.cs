/*
 * Go walks Laika to medic-bed-before, faces her up and pauses one second. It then hands control to
 * DoBreathe, which moves her onto the breathe anchor with a looping breathe animation held
 * forever.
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

// Laika walks to PathfindingNode(medic-bed-before) and breathes at home as shown in her bed.

[ImplementationStatus(ImplementationStatusFlags.Implemented)]
public class LaikaBreatheAtHomeRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        var actor = FetchRequiredActor(NpcId.Laika, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        actor.SetPathfind(FetchRequiredAnchor("medic-bed-before"));

        while (RoadEntityServices.IsMoving(actor))
            yield return Wait.NextFrame;

        actor.SetFacing(Direction.Up);
        // The one-second pause holds her facing the bed before she jumps into the animation.
        yield return Wait.ForSeconds(1f);

        yield return GoTo(DoBreathe);
    }
    
    protected IEnumerator<Wait> DoBreathe()
    {
        var actor = FetchRequiredActor(NpcId.Laika, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        // She is placed here directly rather than walked, so she jumps from the bedside anchor to
        // the breathe spot as the animation starts.
        actor.SetPosition(FetchRequiredAnchor("breathe"));

        EntityServices.PlayAnimationOverload(actor, "breathe",
            AnimationOverloadProperties.Loop |
            AnimationOverloadProperties.Freeze |
            AnimationOverloadProperties.Interruptable);

        while (true)
            yield return Wait.NextFrame;
    }

    protected override void Skip()
    {
        var actor = FetchRequiredActor(NpcId.Laika, ClothesKind.None, NpcInitializeFlags.DoNotActivate);

        // Puts her back at the anchor Go walks to, facing down instead of up, with the breathing
        // animation cleared.
        actor.SetGlobalPosition(FetchRequiredAnchor("medic-bed-before"));
        actor.SetFacing(Direction.Down);
        actor.RemoveAnimationOverload();
    }
}
