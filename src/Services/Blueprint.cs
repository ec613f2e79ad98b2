using Bang.Entities;
using Murder;
using Murder.Assets;
using Murder.Core;
using Murder.Services;
using Murder.Utilities;
using System.Numerics;

namespace Road.Services;

/// <summary>
/// Builds what a blueprint places.
/// </summary>
public static class Blueprint
{
    /// <summary>
    /// Creates <paramref name="building"/> at <paramref name="position"/> in the running world when it
    /// is the world <paramref name="world"/>. The building is an entity of the world like any other,
    /// so it is kept with the world's state. Returns false when nothing was built.
    /// </summary>
    public static bool TryBuildWithSnapshot(Guid world, AssetRef<PrefabAsset> building, Vector2 position)
    {
        if (Game.Instance.ActiveScene?.World is not MonoWorld active || active.Guid() != world)
        {
            return false;
        }

        if (active.TryCreate(building.Guid) is not Entity entity)
        {
            return false;
        }

        entity.SetGlobalPosition(position);
        return true;
    }
}
