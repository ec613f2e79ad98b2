/*
 * Walks Cosmo to the "Study" anchor, hides him, and plays "cosmo-eat" on the "Study" target so the
 * target shows him eating. The target's interaction point is switched on and given EatSituation as
 * an external override. Tigela is then walked to "Tigela_rest", and Eat only yields frames so this
 * pose holds until the machine moves on. Skip reverses the visible changes: Cosmo is active again
 * facing down, the target shows "empty", and the interaction point is off with its external
 * override removed.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder;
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
    public class CosmoBreakfastAtHomeRoutine : RoutineStateMachine
    {
        /// <summary>
        /// One instance is held for the routine and set on the interaction point by Go; Skip
        /// removes the override by its origin alone, not by this instance.
        /// </summary>
        public readonly SituationComponent EatSituation = new SituationComponent();

        protected override IEnumerator<Wait> Go()
        {
            Entity cosmo = FetchRequiredActor(NpcId.Cosmo, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Go));

            cosmo.SetPathfind(FetchRequiredAnchor("Study", nameof(Go)), PathfindAlgorithmKind.Astar);

            // Polls once per frame until the pathfind ends, so Cosmo reaches the desk before he is
            // hidden.
            while (cosmo.IsMoving())
            {
                yield return Wait.NextFrame;
            }

            cosmo.SetFacing(Direction.Down);

            yield return Wait.ForSeconds(0.5f);
            // From here the sprite animation on the target stands in for Cosmo, so the actor
            // itself is turned off.
            cosmo.Deactivate();

            Entity eatSituation = FetchRequiredTarget("Study", nameof(Go));
            EntityServices.PlaySpriteAnimation(eatSituation, "cosmo-eat");

            Entity interactionPoint = eatSituation.InteractionTarget();
            interactionPoint.Activate();

            // External is the same origin Skip passes to RemoveOverrideSituation, so the two calls
            // must keep matching.
            interactionPoint.SetOverrideSituation(SituationOrigin.External, EatSituation);

            Entity tigela = FetchRequiredActor(NpcId.Tigela, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Go));

            tigela.SetPathfind(FetchRequiredAnchor("Tigela_rest", nameof(Go)), PathfindAlgorithmKind.Astar);

            while (tigela.IsMoving())
            {
                yield return Wait.NextFrame;
            }

            // Tigela's walk must finish before Eat starts.
            yield return GoTo(Eat);
        }

        protected IEnumerator<Wait> Eat()
        {
            while (true)
            {
                yield return Wait.NextFrame;
            }
        }

        protected override void Skip()
        {            
            Entity cosmo = FetchRequiredActor(NpcId.Cosmo, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Skip));

            cosmo.Activate();
            cosmo.SetFacing(Direction.Down);

            Entity eatSituation = FetchRequiredTarget("Study", nameof(Skip));
            EntityServices.PlaySpriteAnimation(eatSituation, "empty");

            Entity interactionPoint = eatSituation.InteractionTarget();
            interactionPoint.Deactivate();
            interactionPoint.RemoveOverrideSituation(SituationOrigin.External);
        }
    }
}
