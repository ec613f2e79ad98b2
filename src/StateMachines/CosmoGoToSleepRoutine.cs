/*
 * Walks Cosmo first to "GoToBed2" and then to "GoToBed1", turns him left, and after half a second
 * hides him and moves to Sleep. Sleep plays "cosmo" on the "Bed" target and swaps the bed's
 * "Interaction" child for its "Sleep" child, which carries BedSituation as an external override.
 * Sleep then yields frames with no end. Skip brings Cosmo back facing right, sets the bed to
 * "empty", and swaps the two children back.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder.Components;
using Murder.Core.Ai;
using Murder.Helpers;
using Murder.Services;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using System.Collections.Generic;

namespace Road.StateMachines
{
    [ImplementationStatus(ImplementationStatusFlags.Implemented)]
    public class CosmoGoToSleepRoutine : RoutineStateMachine
    {
        public readonly SituationComponent BedSituation = new SituationComponent();

        protected override IEnumerator<Wait> Go()
        {
            Entity cosmo = FetchRequiredActor(NpcId.Cosmo, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Go));

            yield return Wait.NextFrame;

            cosmo.SetPathfind(FetchRequiredAnchor("GoToBed2", nameof(Go)), PathfindAlgorithmKind.Astar);

            while (cosmo.IsMoving())
            {
                yield return Wait.NextFrame;
            }

            // The second leg begins only after the first stops moving, so the anchors are always
            // reached in this order.
            cosmo.SetPathfind(FetchRequiredAnchor("GoToBed1", nameof(Go)), PathfindAlgorithmKind.Astar);

            while (cosmo.IsMoving())
            {
                yield return Wait.NextFrame;
            }

            cosmo.SetFacing(Direction.Left);
            yield return Wait.ForSeconds(0.5f);

            // The bed animation shows Cosmo from now on, so the actor is switched off.
            cosmo.Deactivate();

            yield return GoTo(Sleep);
        }

        protected IEnumerator<Wait> Sleep()
        {
            Entity bed = FetchRequiredTarget("Bed", nameof(Sleep));
            EntityServices.PlaySpriteAnimation(bed, "cosmo");

            // If the bed has no "Sleep" child, only the animation changes: "Interaction" stays
            // active and BedSituation is never applied.
            if (bed.TryFetchChild("Sleep") is { } situation)
            {
                bed.TryFetchChild("Interaction")?.Deactivate();
                situation.Activate();

                // Skip removes this override by the External origin.
                situation.SetOverrideSituation(SituationOrigin.External, BedSituation);
            }

            while (true)
            {
                yield return Wait.NextFrame;
            }
        }

        protected override void Skip()
        {
            Entity cosmo = FetchRequiredActor(NpcId.Cosmo, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Skip));
            cosmo.Activate();
            cosmo.SetFacing(Direction.Right);

            Entity bedRoll = FetchRequiredTarget("Bed", nameof(Skip));
            EntityServices.PlaySpriteAnimation(bedRoll, "empty");

            // Uses the same guard as Sleep, so the children are only swapped back when a "Sleep"
            // child exists.
            if (bedRoll.TryFetchChild("Sleep") is { } situation)
            {
                bedRoll.TryFetchChild("Interaction")?.Activate();
                situation.Deactivate();
                situation.RemoveOverrideSituation(SituationOrigin.External);
            }

        }
    }
}
