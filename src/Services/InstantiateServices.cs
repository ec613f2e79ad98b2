using Bang;
using Bang.Components;
using Bang.Entities;
using Murder.Assets;
using Murder.Utilities;

namespace Road.Services;

public static partial class InstantiateServices
{
    /// <summary>
    /// Creates <paramref name="prefab"/> at <paramref name="position"/>, owned by the entity <paramref name="owner"/>
    /// (such as a projectile shot by an enemy).
    /// </summary>
    public static Entity Instantiate(this World world, AssetRef<PrefabAsset> prefab, PositionComponent position, int owner)
    {
        Entity e = prefab.Asset.CreateAndFetch(world);
        e.SetPosition(position);
        e.SetOwner(owner);
        return e;
    }
}
