/*
 * Plays an animation overload on the unique player entity, or clears it when Stop is set. Nothing
 * happens if no player exists.
 */
using Bang.Entities;
using Bang.Interactions;

using System;
using System.Collections.Immutable;

using Murder.Services;

using Bang;
using Road.Services;
using Road.Core;

namespace Road.Interactions
{
    /// <summary>
    /// Triggers a generic animation on the Player
    /// </summary>
    public readonly struct AnimatePlayerInteraction : IInteraction
    {
        /// <summary>
        /// Resolved to a Guid by LibraryServices.TryGetAnimation and passed as the custom animation
        /// alongside the Animations names. Defaults to Idle.
        /// </summary>
        public readonly PlayerAnimation Animation = PlayerAnimation.Idle;
        public readonly AnimationOverloadProperties Properties;
        public readonly ImmutableArray<string> Animations = ImmutableArray<string>.Empty;
        public readonly bool Stop;

        public AnimatePlayerInteraction() { }

        public void Interact(World world, Entity interactor, Entity interacted)
        {
            Entity? player = world.TryGetUniqueEntityPlayer();
            if (player == null)
            {
                return;
            }
            // Stop takes precedence: the overload is removed, and Animation, Animations and
            // Properties are ignored.
            if (Stop)
            {
                player.RemoveAnimationOverload();
                return;
            }
            Guid animation = LibraryServices.TryGetAnimation(Animation);
            EntityServices.PlayAnimationOverload(player, Animations,
                Properties, 0, animation);
        }
    }
}
