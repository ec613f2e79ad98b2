using System.Collections.Immutable;
using Bang.Entities;
using Murder;
using Road.Assets;
using Road.Components;
using Road.Core.Inventory;
using Road.Services;

namespace Road.StateMachines
{
    public partial class DisplayItemForSaleStateMachine
    {
        /// <summary>
        /// After the cart changed: refreshes the cart flags and price that dialogues read (the
        /// cart can be paid, or could be without its cheapest unit), the scooter reaction, this
        /// slot's sprite and the hold gate.
        /// </summary>
        private void UpdateStatus(Entity player)
        {
            ImmutableArray<ItemStack> items = player.TryGetCart()?.Items ?? ImmutableArray<ItemStack>.Empty;

            RoadSaveData save = SaveServices.GetOrCreateSave();
            int total = 0;
            int cheapest = 0;
            foreach (ItemStack stack in items)
            {
                if (Game.Data.TryGetAsset<ItemAsset>(stack.Item.Guid)?.Item is not { } item)
                {
                    continue;
                }

                int price = save.GetItemBuyPrice(stack.Item.Guid, item);
                total += price * stack.Quantity;
                if (cheapest == 0 || price < cheapest)
                {
                    cheapest = price;
                }
            }

            int money = save.GoldPoints;
            bool canPay = money >= total;

            SaveServices.SetStateValue("HasCart", !items.IsEmpty);
            SaveServices.SetStateValue("CanPayCart", !items.IsEmpty && canPay);
            SaveServices.SetStateValue("CanAlmostPayCart", !canPay && money >= total - cheapest);
            SaveServices.SetGameplayValue("CartPrice", total);

            UpdateCustomItemReactions(items);
            UpdateSlotDisplaySprite();
            Refresh();
        }
    }
}
