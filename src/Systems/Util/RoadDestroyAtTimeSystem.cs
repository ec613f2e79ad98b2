/*
 * Extends the engine's timed destruction system; DestroyEntity passes each entity straight to the
 * base implementation.
 */
using Bang.Entities;
using Bang.Systems;
using Murder.Serialization;
using Murder.Systems;

namespace Road.Systems.Util;

internal class RoadDestroyAtTimeSystem : DestroyAtTimeSystem
{
    protected override void DestroyEntity(Bang.World world, Entity e)
    {
        base.DestroyEntity(world, e);
    }
}
