using Murder.Assets;
using Murder.Attributes;

namespace Road.Core.Inventory;

/// <summary>
/// For resources that are able to be harvested, e.g. trees
/// </summary>
public readonly struct HarvestProperties
{
    /// <summary>
    /// When set, the harvested resource is replaced by this prefab.
    /// </summary>
    [GameAssetId<PrefabAsset>]
    [Default("Replace with prefab...")]
    public readonly Guid? ReplaceWithPrefab;

    public HarvestProperties() { }
}
