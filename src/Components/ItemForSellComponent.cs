/*
 * Holds three shop components. The first pairs an item asset Guid with a quantity for sale. The
 * second holds an integer slot number. The third holds a pair of portraits named for the sold and
 * empty states.
 */
using Bang;
using Bang.Components;
using Murder.Assets;
using Murder.Attributes;
using Murder.Core;
using Murder.Services;
using Road.Assets;
using Road.Core;

namespace Road.Components;

public readonly struct ItemForSellComponent : IComponent
{
    [GameAssetId(typeof(ItemAsset))]
    public readonly Guid Item = Guid.Empty;
    public readonly int Quantity { get; init; } = 0;

    public ItemForSellComponent() { }

    public ItemForSellComponent(Guid item, int quantity)
    {
        Item = item;
        Quantity = quantity;
    }
}

public readonly struct ItemForSellShopSlotComponent : IComponent
{
    /// <summary>
    /// Serialize keeps Slot in saved data; it is zero unless the constructor sets it.
    /// </summary>
    [Serialize]
    public readonly int Slot = 0;
    public ItemForSellShopSlotComponent() { }

    public ItemForSellShopSlotComponent(int slot)
    {
        Slot = slot;
    }
}

public readonly struct OverrideItemForSellShopSpriteComponent : IComponent
{
    public readonly Portrait OnSell = new();
    public readonly Portrait OnEmpty = new();

    public OverrideItemForSellShopSpriteComponent() { }
}
