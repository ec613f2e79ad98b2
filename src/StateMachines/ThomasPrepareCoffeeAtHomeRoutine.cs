/*
 * Walks Thomas by A* to the b-prepare-coffee anchor, faces him up and moves him on to
 * prepare-coffee, then switches to Prepare. Prepare turns on the stove's Smoke particles and,
 * until the routine is stopped, repeats a looping interact animation for 5 seconds followed by 3
 * seconds without it. Skip removes the animation and disables the smoke again.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Road.Services;

namespace Road.StateMachines;

[Diagnostics.ImplementationStatus(Diagnostics.ImplementationStatusFlags.Implemented)]
public class ThomasPrepareCoffeeAtHomeRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        var thomas = FetchRequiredActor(Core.NpcId.Thomas);
        thomas.SetPathfind(FetchRequiredAnchor("b-prepare-coffee"), Murder.Core.Ai.PathfindAlgorithmKind.Astar);

        while (thomas.IsMoving())
        {
            yield return Wait.NextFrame;
        }
        thomas.SetFacing(Murder.Helpers.Direction.Up);
        // The second leg uses SetMoveTo instead of pathfinding, and the loop below waits for it to
        // finish as well.
        thomas.SetMoveTo(FetchRequiredAnchor("prepare-coffee"));

        while (thomas.IsMoving())
        {
            yield return Wait.NextFrame;
        }

        yield return GoTo(Prepare);
    }

    protected IEnumerator<Wait> Prepare()
    {
        // Make the smoke
        var smoke = FetchRequiredTarget("stove").TryFetchChild("Smoke");
        // A stove without a Smoke child is tolerated, and the routine goes on without particles.
        if (smoke != null)
        {
            smoke.RemoveDisableParticleSystem();
        }

        var thomas = FetchRequiredActor(Core.NpcId.Thomas);

        Murder.Services.EntityServices.PlayAnimationOverload(thomas, "interact_n", Murder.Services.AnimationOverloadProperties.FrameInFPS | Murder.Services.AnimationOverloadProperties.Loop);

        while (true)
        {
            Murder.Services.EntityServices.PlayAnimationOverload(thomas, "interact_n", Murder.Services.AnimationOverloadProperties.FrameInFPS | Murder.Services.AnimationOverloadProperties.Loop);

            yield return Wait.ForSeconds(5);

            thomas.RemoveAnimationOverload();

            yield return Wait.ForSeconds(3);
        }

    }

    protected override void Skip()
    {
        var thomas = FetchRequiredActor(Core.NpcId.Thomas);
        thomas.RemoveAnimationOverload();

        // Disable smoke
        var smoke = FetchRequiredTarget("stove").TryFetchChild("Smoke");
        // Without a Smoke child there is nothing to disable, so Skip ends after clearing the
        // animation.
        if (smoke == null)
        {
            return;
        }

        smoke.SetDisableParticleSystem();
    }
}
