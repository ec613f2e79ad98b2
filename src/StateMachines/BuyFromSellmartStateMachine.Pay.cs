using Murder;
using Road.Assets;
using Road.Components;
using Road.Core.Inventory;
using Road.Services;

namespace Road.StateMachines;

public partial class BuyFromSellmartStateMachine
{
    /// <summary>
    /// Spends the price of every unit in the cart; nothing is spent when the money falls short.
    /// </summary>
    private bool PayCart(CartComponent cart)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        int total = 0;
        foreach (ItemStack stack in cart.Items)
        {
            if (Game.Data.TryGetAsset<ItemAsset>(stack.Item.Guid)?.Item is { } item)
            {
                total += save.GetItemBuyPrice(stack.Item.Guid, item) * stack.Quantity;
            }
        }

        return save.SpendGold(total);
    }
}
