/*
 * Walks Laika to the fountain bench and seats her there in a looping animation. Go deactivates the
 * bench's "Sit left" child, pathfinds her to "before-sit", faces her up and waits one second
 * before moving to ApplyMakeup. ApplyMakeup snaps her onto the "sit" anchor, loops "sit_se",
 * disables her drop shadow and then idles forever. Skip clears the animation and the shadow flag,
 * puts her at "before-sit" facing down, and reactivates "Sit left".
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
public class LaikaSitByFountainRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        // "Sit left" stays off for the whole time she sits, and only Skip reactivates it. If the
        // child is missing, the ?. skips the call.
        FetchRequiredTarget("bench", nameof(Go)).TryFetchChild("Sit left")?.Deactivate();

        var laika = FetchRequiredActor(NpcId.Laika, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Go));
        laika.SetPathfind(FetchRequiredAnchor("before-sit", nameof(Go)), PathfindAlgorithmKind.Astar);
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

        laika.SetPosition(FetchRequiredAnchor("sit", nameof(ApplyMakeup)));

        EntityServices.PlayAnimationOverload(laika, "sit_se", AnimationOverloadProperties.Loop | AnimationOverloadProperties.Persistent);
        // The drop shadow stays off while she is seated. Only RemoveDisableDropShadow in Skip
        // turns it back on.
        laika.SetDisableDropShadow();

        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void Skip()
    {
        var laika = FetchRequiredActor(NpcId.Laika, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Skip));

        laika.SetGlobalPosition(FetchRequiredAnchor("before-sit", nameof(Skip)));
        laika.SetFacing(Direction.Down);
        laika.RemoveAnimationOverload();
        laika.RemoveDisableDropShadow();

        FetchRequiredTarget("bench", nameof(Skip)).TryFetchChild("Sit left")?.Activate();
    }
}
