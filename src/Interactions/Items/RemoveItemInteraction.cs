/*
 * Takes one unit of the configured item out of the save's inventory. When DestroyOnInteraction is
 * set, it also destroys the interacted entity if there is one.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder;
using Murder.Attributes;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Services;
using System;

namespace Road.Interactions.Items;

public readonly struct RemoveItemInteraction() : IInteraction
{
    public readonly bool DestroyOnInteraction = false;
    [GameAssetId(typeof(ItemAsset))]
    public readonly Guid Guid = Guid.Empty;

    public void Interact(World world, Entity interactor, Entity? interacted)
    {
        SaveServices.GetOrCreateSave().RemoveItem(world, Guid, 1);
        if (DestroyOnInteraction)
            interacted?.Destroy();
    }
}
