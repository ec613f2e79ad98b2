using Bang.Entities;
using Murder;
using Road.Assets;
using Road.Components;
using Road.Core.Inventory;
using Road.Services;
using System.Collections.Immutable;

namespace Road.Interactions;

public partial class InventoryManagement
{
    /// <summary>
    /// Puts the chest's items on its shop slots, in order: the n-th applicable slot shows the n-th
    /// item, and a slot past the last item shows as empty. For the sale chest (IsSale), the item
    /// shown first becomes the item on sale of the day.
    /// </summary>
    private void Refresh(InventoryChestKind info)
    {
        Initialize();

        RoadSaveData save = SaveServices.GetOrCreateSave();
        ImmutableArray<RuntimeItem> items = save.FetchAndInitializeChestItems(info.Chest);

        for (int i = 0; i < info.ApplicableSlots.Length; i++)
        {
            if (!_idToEntities.TryGetValue(info.ApplicableSlots[i], out int id) || World.TryGetEntity(id) is not Entity slot)
            {
                continue;
            }

            if (i < items.Length)
            {
                RuntimeItem item = items[i];
                slot.SetItemForSell(new ItemForSellComponent(item.AssetGuid, item.Quantity));
                ItemServices.SetSlotSpriteForSellmart(slot, item.Item);

                if (i == 0 && info.Flags.HasFlag(InventoryChestFlags.IsSale))
                {
                    save.ItemOnSaleOfTheDay = item.AssetGuid;
                }
            }
            else
            {
                slot.SetItemForSell(new ItemForSellComponent(Guid.Empty, 0));
                ItemServices.SetEmptySlotSpriteForSellmart(slot);
            }
        }
    }
}
