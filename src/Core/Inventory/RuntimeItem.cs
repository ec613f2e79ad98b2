/*
 * Holds one item as kept in a save slot: its Item data, the asset Guid it came from, a quantity
 * and the slot it is equipped to. Each constructor that takes arguments ends in the three-argument
 * one.
 */
using Microsoft.Xna.Framework.Graphics;
using Murder.Utilities;
using Road.Assets;

namespace Road.Core.Inventory;

/// <summary>
/// An item that exists in the save slot. 
/// </summary>
public struct RuntimeItem
{
    /// <summary>
    /// Formats the item name, cleans it up and upper-cases it again on every read.
    /// </summary>
    public readonly string UpperCaseName => StringHelper.Cleanup(Item.FetchFormattedItemName().ToString()).ToUpperInvariant();
    public readonly string Description { get; init; }

    public Item Item;
    public Guid AssetGuid;
    public int Quantity;

    public EquipmentSlot EquipmentSlot;

    public readonly bool IsEquipped => EquipmentSlot != EquipmentSlot.None;

    public RuntimeItem()
    {
    }

    public RuntimeItem(ItemAsset item, int quantity) : this(item.Item, item.Guid, quantity) { }
    public RuntimeItem(Guid assetGuid, int quantity) : this(Murder.Game.Data.GetAsset<ItemAsset>(assetGuid).Item, assetGuid, quantity) { }
    public RuntimeItem(Item item, Guid assetGuid, int quantity)
    {
        Item = item;
        AssetGuid = assetGuid;
        Quantity = quantity;
    }
}
