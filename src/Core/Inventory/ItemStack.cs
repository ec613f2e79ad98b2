/*
 * Pairs an item asset reference with a count, defaulting to an empty reference and a quantity of
 * 1; the two-argument constructor sets both.
 */
using Road.Assets;
using Murder.Utilities;
using System.Collections.Immutable;

namespace Road.Core.Inventory;

/// <summary>
/// Item, but with quantity.
/// </summary>
public readonly struct ItemStack
{
    public readonly AssetRef<ItemAsset> Item = AssetRef<ItemAsset>.Empty;
    public int Quantity { get; init; } = 1;

    public ItemStack()
    {
    }

    public ItemStack(AssetRef<ItemAsset> item, int quantity)
    {
        Item = item;
        Quantity = quantity;
    }
}
