using Bang.Entities;
using Bang.Interactions;

using Murder.Services;
using Murder.Utilities;

using Microsoft.Xna.Framework;

namespace Road.Interactions
{
    /// <summary>
    /// Vibrates the game controller.
    /// </summary>
    public readonly struct VibrateInteraction : IInteraction
    {
        public readonly float Duration = 0.1f;
        /// <summary>
        /// Strength and Duration default to a short, mid-strength pulse.
        /// </summary>
        public readonly float Strength= 0.5f;
        /// <summary>
        /// Balance between left and right, where right=1, and left=0.
        /// </summary>
        public readonly float Balance = 0.5f;

        public VibrateInteraction() {}

        public void Interact(Bang.World world, Entity interactor, Entity? interacted)
        {
            // Argument order is strength, balance, duration, which differs from the field order
            // here.
            HapticsServices.Vibrate(Strength, Balance, Duration);
        }
    }
}
