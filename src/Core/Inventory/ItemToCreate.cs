using Murder.Attributes;
using Murder.Assets;
using Road.Assets;

namespace Road.Core.Inventory;

public readonly struct ItemToCreate
{
    public ItemToCreate() { }

    /// <summary>
    /// Asset guid of the item to spawn; empty until set.
    /// </summary>
    [GameAssetId(typeof(ItemAsset), false)]
    public readonly Guid Item = Guid.Empty;

    /// <summary>
    /// If the item will be held by the player, this will be the target prefab.
    /// </summary>
    [Tooltip("If the item will be held by the player, this will be the target prefab."), GameAssetId(typeof(PrefabAsset))]
    public readonly Guid? PickedPrefab = null;
}
