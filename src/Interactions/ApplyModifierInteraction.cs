/*
 * When the interacted entity is an inventory item whose asset defines an equipped buff, adds that
 * buff to the save for the interactor and then sends the interactor a refresh message.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder;
using Road.Assets;
using Murder.Diagnostics;
using Road.Components;
using Road.Services;

namespace Road.Interactions
{
    public readonly struct ApplyModifierInteraction : IInteraction
    {
        public void Interact(World world, Entity interactor, Entity interacted)
        {
            // A null interacted entity also lands here, through the null-conditional call.
            if (interacted?.TryGetInventoryItem() is not InventoryItemComponent equippedItem)
            {
                GameLogger.Warning("Only implemented ApplyModifierInteraction tied to an item yet.");
                return; // Only implemented to items.
            }

            //Fetch item info
            var itemInfo = Game.Data.TryGetAsset<ItemAsset>(equippedItem.Item);

            if (itemInfo is null)
            {
                return;
            }

            //only proceed if the item has an equipped buff
            if (itemInfo.Item.EquippedBuff == default)
            {
                return;
            }

            var save = SaveServices.GetOrCreateSave();

            //Fetch the buff and apply
            var buff = Game.Data.TryGetAsset<BuffAsset>(itemInfo.Item.EquippedBuff);

            // A buff id that does not resolve adds nothing, yet the refresh message below is still
            // sent.
            if (buff is not null)
                save.AddBuff(buff, world, interactor, true, false);

            interactor.SendRefreshMessage();
        }
    }
}
