using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Road.Assets;
using Road.Components;
using Road.Messages;
using Road.Services;

namespace Road.Core.Inventory;

/// <summary>
/// Buys from a stand's purchasable: pays its cost for each unit and puts the items in the inventory
/// as bought. It runs when handed to the game's global tasks.
/// </summary>
public class PurchaseTask : Task
{
    /// <param name="shop">The stand's purchasable, which the item was taken from.</param>
    /// <param name="buyer">The state machine that asked for the purchase.</param>
    /// <param name="item">The item bought.</param>
    /// <param name="taken">Which item taken off the stand, counting back from the last one taken (0).</param>
    /// <param name="target">Where the item is shown arriving; the player when null.</param>
    /// <param name="quantity">How many are bought.</param>
    public PurchaseTask(PurchasableComponent shop, StateMachine buyer, Item item, int taken, Entity? target, int quantity)
        : base(() => Buy(shop, item, taken, target, quantity))
    {
    }

    private static void Buy(PurchasableComponent shop, Item item, int taken, Entity? target, int quantity)
    {
        if (Game.Instance.ActiveScene?.World is not Bang.World world)
        {
            return;
        }

        RoadSaveData save = SaveServices.GetOrCreateSave();
        if (!save.SpendGold(shop.SellToPlayerCost * quantity))
        {
            return;
        }

        Guid guid = shop.TakenItem(taken);
        save.AddItemToInventoryAndNotify(world, new ItemServices.AcquiredItemInformation(guid)
        {
            Quantity = quantity,
            Target = target ?? world.TryGetUniqueEntityPlayer(),
            Item = item,
            Type = ItemFoundType.Bought
        });
        save.RecordItemBought(guid, quantity);
    }
}
