using System.Collections.Generic;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Helpers;
using Murder.Services;
using Road.Diagnostics;
using Road.Services;
using Road.Assets;
using Road.Core;


namespace Road.StateMachines;

/// <summary>
/// Cosmo will go to an anchor called "pole", and then reel in a cable.
/// This moment needs to be exact for the cutscene to be as Father wanted.
/// In this routine, Cosmo keeps reeling and unreeling
/// </summary>
[ImplementationStatus(ImplementationStatusFlags.Implemented)]
public class CosmoRepairTownCableRoutine : RoutineStateMachine
{
    /// <summary>
    /// Walks Cosmo to the "pole" anchor, then hands over to Work once he has arrived and settled
    /// into the idle "fixing_wait" pose.
    /// </summary>
    protected override IEnumerator<Wait> Go()
    {
        Entity actor = FetchRequiredActor(NpcId.Cosmo, flags: NpcInitializeFlags.DoNotActivate);

        // Pathfinding runs over later frames, so the loop below polls every frame until the
        // movement ends before facing and animating.
        actor.SetPathfind(FetchRequiredAnchor("pole"));
        while (RoadEntityServices.IsMoving(actor))
        {
            yield return Wait.NextFrame;
        }

        // Facing is set only after arrival, since walking would otherwise override the direction.
        actor.SetFacing(Direction.Down);
        actor.PlayAnimationOverload("fixing_wait");

        yield return GoTo(Work);
    }

    /// <summary>
    /// Alternates between active reeling and a pause, forever; the routine only ends when it is
    /// skipped or replaced.
    /// </summary>
    protected IEnumerator<Wait> Work()
    {
        Entity actor = FetchRequiredActor(NpcId.Cosmo, flags: NpcInitializeFlags.DoNotActivate);

        while (true)
        {
            actor.PlayAnimationOverload("fixing");
            // Random.Next returns an integer here, so every work span is a whole number of
            // seconds, for example 12.0.
            float duration = Game.Random.Next(8, 25);
            yield return Wait.ForSeconds(duration);

            actor.PlayAnimationOverload("fixing_wait");
            // The pause uses the same whole-second draw, with a shorter range than the reeling
            // span.
            duration = Game.Random.Next(3, 10);
            yield return Wait.ForSeconds(duration);

            // He takes a moment to observe his surrondings before starting again

        }
    }

    /// <summary>
    /// Restores the downward facing and clears the overload so Cosmo drops back to his default
    /// animation.
    /// </summary>
    protected override void Skip()
    {
        Entity actor = FetchRequiredActor(NpcId.Cosmo, flags: NpcInitializeFlags.DoNotActivate);

        actor.SetFacing(Direction.Down);
        actor.RemoveAnimationOverload();
    }
}
