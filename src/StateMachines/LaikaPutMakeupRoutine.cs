/*
 * Walks Laika to the mirror and keeps her in a looping makeup animation. While she is there, the
 * mirror's "Sit" child is off and its "medic-reflection" child is on. Go pathfinds her to
 * "makeup-before", waits until she stops, faces her up and pauses one second before switching to
 * ApplyMakeup. ApplyMakeup snaps her onto the "makeup" anchor and then idles forever, so only
 * stopping the machine ends the state. Skip puts her back at "makeup-before" facing down and flips
 * both children back.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder.Core.Ai;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using System.Collections.Generic;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.Implemented)]
public class LaikaPutMakeupRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        // "Sit" is turned off before Laika starts walking, and only Skip turns it back on. If the
        // child is missing, the ?. skips the call.
        FetchRequiredTarget("makeup", nameof(Go)).TryFetchChild("Sit")?.Deactivate();

        var laika = FetchRequiredActor(NpcId.Laika, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Go));
        laika.SetPathfind(FetchRequiredAnchor("makeup-before", nameof(Go)), PathfindAlgorithmKind.Astar);
        // Polls once per frame until the pathfind has finished.
        while (laika.IsMoving())
        {
            yield return Wait.NextFrame;
        }
        laika.SetFacing(Direction.Up);
        yield return Wait.ForSeconds(1.0f);

        yield return GoTo(ApplyMakeup);
    }

    protected IEnumerator<Wait> ApplyMakeup()
    {
        var laika = FetchRequiredActor(NpcId.Laika, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(ApplyMakeup));

        laika.SetPosition(FetchRequiredAnchor("makeup", nameof(ApplyMakeup)));
        laika.SetFacing(Direction.Up);

        EntityServices.PlayAnimationOverload(laika, "makeup", AnimationOverloadProperties.Loop | AnimationOverloadProperties.Persistent);

        var mirrorTarget = FetchRequiredTarget("makeup", nameof(ApplyMakeup));
        mirrorTarget.TryFetchChild("medic-reflection")?.Activate();

        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void Skip()
    {
        var laika = FetchRequiredActor(NpcId.Laika, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Skip));

        laika.SetGlobalPosition(FetchRequiredAnchor("makeup-before", nameof(Skip)));
        laika.SetFacing(Direction.Down);
        laika.RemoveAnimationOverload();

        var mirrorTarget = FetchRequiredTarget("makeup", nameof(Skip));
        mirrorTarget.TryFetchChild("Sit")?.Activate();
        mirrorTarget.TryFetchChild("medic-reflection")?.Deactivate();
    }
}
