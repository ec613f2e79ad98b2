/*
 * Names an item asset by id and whether that item is forcefully acquired. The two-argument
 * constructor first chains to the one-argument constructor to set Item, then sets ForceAcquired.
 */
using Bang.Components;
using Murder.Assets;
using Murder.Attributes;
using Road.Assets;

namespace Road.Components;

public readonly struct InventoryItemComponent : IComponent
{
    [ShowInEditor, GameAssetId(typeof(ItemAsset))]
    public readonly Guid Item = Guid.Empty;

    [Tooltip("Whether this item should be forcefully acquired.")]
    public readonly bool ForceAcquired = false;

    public InventoryItemComponent()
    {

    }

    public InventoryItemComponent(Guid item) => Item = item;
    public InventoryItemComponent(Guid item, bool forceAcquired) : this(item) => ForceAcquired = forceAcquired;
}
