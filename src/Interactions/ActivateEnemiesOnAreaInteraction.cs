using Bang.Entities;
using Bang.Interactions;

using System.Collections.Immutable;

using Murder;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Dialogs;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;

using Bang;
using Road.Components;
using Murder.Messages;

namespace Road.Interactions
{
    /// <summary>
    /// Makes all enemies in hit area be awake by playing a wake animation
    /// </summary>
    public readonly struct ActivateEnemiesOnAreaInteraction : IInteraction
    {
        public readonly bool Once = true;

        /// <summary>
        /// Requirements for this interact to have an effect.
        /// </summary>
        [Tooltip("Only trigger when requirements are met")]
        public readonly ImmutableArray<CriterionNode> Requirements = ImmutableArray<CriterionNode>.Empty;

        public ActivateEnemiesOnAreaInteraction() { }

        public void Interact(World world, Entity interactor, Entity? interacted)
        {

            // An empty requirement list always passes.
            if (Requirements.Length > 0 && !BlackboardHelpers.Match(world, Requirements))
            {
                return;
            }
            // Interactivity is removed before the collision check, so the trigger is used up even
            // if no enemies are found.
            if (Once && interacted != null)
            {
                interacted.RemoveInteractive();
            }

            // Without a collision cache there is no area to scan.
            if (interacted?.TryGetCollisionCache() is not CollisionCacheComponent cc)
                return;

            // Check for collision
            foreach (var id in cc.CollidingWith)
            {
                // Ids may refer to entities already destroyed, so each one is null-checked.
                Entity collidingEntity = world.TryGetEntity(id);
                if (collidingEntity != null && collidingEntity.HasIsEnemy())
                {
                    // Force their wake animation
                    EntityServices.PlayAnimationOverload(collidingEntity,
                        "wake", AnimationOverloadProperties.ForceAnimation);

                    // Remove pause on agents so the animation becomes available
                    collidingEntity.RemoveAgentPause();

                    // Activate any health
                    collidingEntity.TryFetchChild("Health")?.Activate();
                }
            }
        }
    }
}
