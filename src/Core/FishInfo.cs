using Murder.Assets;
using Murder.Utilities;
using Road.Assets;

namespace Road.Core;

/// <summary>
/// Represents an item that doesn't exist in the item manager, generated at runtime.
/// </summary>
public readonly struct FishInfo
{
    public readonly AssetRef<ItemAsset> Item;
    public readonly int Quantity;

    public FishInfo(AssetRef<ItemAsset> item, int quantity)
    {
        Item = item;
        Quantity = quantity;
    }

    /// <summary>
    /// Returns one fewer fish without lower bound; at zero the quantity goes negative, so callers
    /// must check first.
    /// </summary>
    internal FishInfo Spend()
    {
        return new(Item, Quantity - 1);
    }
}
