/*
 * Adds the disable-particle-system component to every direct child of the interacted entity that
 * has a particle system. Children that no longer exist or lack particles are skipped, and a null
 * interacted does nothing.
 */
using Bang.Interactions;
using Bang.Entities;

namespace Road.Interactions
{
    public readonly struct DisableAllChildrenParticlesInteraction : IInteraction
    {
        public void Interact(Bang.World world, Entity interactor, Entity? interacted)
        {
            if (interacted is null)
                return;

            foreach (int child in interacted.Children)
            {
                if (world.TryGetEntity(child) is Entity childEntity &&
                    childEntity.HasParticleSystem())
                {
                    childEntity.SetDisableParticleSystem();
                }
            }
        }
    }
}
