/*
 * Each run adds IncreaseBy, five by default, to the save's permanent inventory modifier, and uses
 * neither entity.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder.Attributes;
using Road.Services;

namespace Road.Interactions;

/// <summary>
/// Increase the holder's inventory.
/// </summary>
public readonly struct IncreaseInventoryInteraction : IInteraction
{
    public readonly int IncreaseBy = 5;

    public IncreaseInventoryInteraction() { }

    public void Interact(World world, Entity interactor, Entity interacted)
    {
        SaveServices.GetOrCreateSave().AddPermanentInventoryModifier(IncreaseBy);
    }
}
