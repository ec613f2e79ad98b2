using Bang.Entities;
using Bang.Interactions;
using Bang;
using Murder.Services;
using Bang.StateMachines;
using Murder.Components;
using Murder.Helpers;
using Murder.Utilities;
using System.Collections.Generic;
using Road.Core;
using Road.Services;
using System;
using Murder.Attributes;

namespace Road.Interactions
{
    /// <summary>
    /// Makes the player step into the entity simulating a fall, and the disabling of controls.
    /// </summary>
    public readonly struct FallDownInteraction : IInteraction
    {
        public readonly Direction Direction;
        public readonly bool DestroyAfter;

        /// <summary>
        /// The parameters are swapped on purpose: the interacted entity moves as the player and the
        /// interactor is what gets destroyed.
        /// </summary>
        public void Interact(World world, Entity interactor, Entity? interacted)
        {
            if (interacted is null)
                return;

            CoroutineServices.RunCoroutine(world, FallDown(world, interacted, interactor));
        }

        private IEnumerator<Wait> FallDown(World world, Entity player, Entity entity)
        {
            // This is a trick to wait before finalizing this coroutine. Our destroy happens on solvecutscene
            using FreezeForCutscene stopCutscene = new(world, FreezeForCutsceneFlags.StopPlayer);

            player.StopMoving();
            player.AddDisableAgent();

            // Wait one frame so the stop and disable take effect before the fall impulse is
            // applied.
            yield return Wait.NextFrame;

            player.SetVerticalPosition(5, -25);
            // 350 with low friction (0.15) makes a short slide; the timings below assume this
            // distance.
            player.SetVelocity(Direction.ToVector() * 350); // Slow speed
            player.SetFriction(0.15f);
            player.SetFacing(Direction);

            // Total sequence is 0.3 s in the air plus 0.7 s of landing before the agent is
            // re-enabled.
            yield return Wait.ForSeconds(0.3f);

            // Force the animation
            Guid landAnimation = LibraryServices.TryGetAnimation(PlayerAnimation.Land);
            EntityServices.PlayAnimationOverload(player, "land", AnimationOverloadProperties.None, 0, landAnimation);

            yield return Wait.ForSeconds(0.7f);
            player.RemoveDisableAgent();

            if (DestroyAfter)
            {
                entity.Destroy();
            }
        }
    }
}
