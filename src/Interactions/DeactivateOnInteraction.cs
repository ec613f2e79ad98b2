/*
 * Deactivates the interacted entity on interaction. A null interacted entity is ignored.
 */
using Bang.Entities;
using Bang.Interactions;
using Murder.Attributes;
using Murder.Components;

namespace Road.Interactions;

public readonly struct DeactivateOnInteraction : IInteraction
{
    public DeactivateOnInteraction()
    {
    }

    public void Interact(Bang.World world, Entity interactor, Entity interacted)
    {
        interacted?.Deactivate();
    }
}
