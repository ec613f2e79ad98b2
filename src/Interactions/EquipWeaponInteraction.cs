/*
 * Equips a configured item into an equipment slot in the save. With ForceEquip the slot is emptied
 * first, and with DisappearAfterEquipped one unit of the item is removed from the inventory after
 * equipping. Neither entity passed to Interact is used.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder.Attributes;
using Murder.Diagnostics;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Core.Inventory;
using Road.Services;

namespace Road.Interactions;

public readonly struct EquipWeaponInteraction : IInteraction
{
    [Serialize]
    [Murder.Attributes.GameAssetId<ItemAsset>]
    private readonly Guid _itemToEquip = Guid.Empty;
    
    [Serialize]
    private readonly EquipmentSlot _skillIndex = EquipmentSlot.None;
    
    [Serialize]
    private readonly EquipFlags _flags = EquipFlags.None;

    public EquipWeaponInteraction() { }

    public void Interact(World world, Entity interactor, Entity interacted)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        if (_flags.HasFlag(EquipFlags.ForceEquip))
        {
            save.UnequipSlot(world, _skillIndex);
        }

        save.EquipItem(world, _skillIndex, _itemToEquip);

        if (_flags.HasFlag(EquipFlags.DisappearAfterEquipped))
        {
            save.RemoveItem(world, _itemToEquip, 1);
        }
    }
}
