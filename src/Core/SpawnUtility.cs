using Bang;
using Bang.Entities;
using Murder;
using Murder.Utilities;
using System.Numerics;

namespace Road.Core;

public static class SpawnUtility
{
    /// <summary>
    /// Creates the prefab asset <paramref name="prefab"/> in <paramref name="world"/> and places it at
    /// <paramref name="position"/>. Throws when no prefab has that id.
    /// </summary>
    public static Entity SpawnPrefabWithId(World world, Vector2 position, Guid prefab)
    {
        Entity entity = Game.Data.GetPrefab(prefab).CreateAndFetch(world);
        entity.SetGlobalPosition(position);

        return entity;
    }

    extension(Entity e)
    {
        /// <summary>Where the entity is in the world.</summary>
        public Vector2 Position => e.GetGlobalPosition();
    }
}
