/*
 * Adds Amount gems to the save obtained from SaveServices whenever the interaction fires, ignoring
 * both entities passed in.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder.Services;
using Road.Assets;
using Road.Services;

namespace Road.Interactions;

public readonly struct AcquireGemsInteraction : IInteraction
{
    public AcquireGemsInteraction() { }
    public void Interact(World world, Entity interactor, Entity interacted)
    {
        var save = SaveServices.GetOrCreateSave();
        save.AcquireGems(Amount);
    }
    
    public readonly int Amount = 0;
}
