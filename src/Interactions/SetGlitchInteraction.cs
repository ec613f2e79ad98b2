/*
 * Passes Glitch straight to RoadEffectServices.SetGlitch, ignoring world, interactor and
 * interacted. Glitch defaults to 0.
 */
using Bang.Entities;
using Bang.Interactions;

using Road.Services;

namespace Road.Interactions
{
    /// <summary>
    /// Sets the screen glitch effect.
    /// </summary>
    public readonly struct SetGlitchInteraction : IInteraction
    {
        public readonly float Glitch;

        public SetGlitchInteraction() { }

        public void Interact(Bang.World world, Entity interactor, Entity? interacted)
        {
            RoadEffectServices.SetGlitch(Glitch);
        }
    }
}
