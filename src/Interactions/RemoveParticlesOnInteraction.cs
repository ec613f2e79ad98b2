/*
 * Removes the interacted entity's own particle system and disables the one on its "Particles"
 * child. A null interacted does nothing.
 */
using Bang.Interactions;
using Bang.Entities;

namespace Road.Interactions
{
    public readonly struct RemoveParticlesOnInteraction : IInteraction
    {
        public void Interact(Bang.World world, Entity interactor, Entity? interacted)
        {
            interacted?.RemoveParticleSystem();
            if (interacted?.TryFetchChild("Particles") is Entity child)
            {
                child.SetDisableParticleSystem();
            }
        }
    }
}
