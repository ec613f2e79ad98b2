/*
 * When an interior entity with a collider is added, or its position, collider or carve component
 * changes, marks the map floor under each collider shape with floor value 4. Each shape's bounding
 * box is moved to the entity's global position and passed through GetCarveBoundingBox at 0.15
 * before writing. Removal does nothing.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Microsoft.Xna.Framework;
using Murder;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Utilities;
using Road.Components;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.Systems;

[Filter(typeof(InteriorComponent), typeof(ColliderComponent))]
[Watch(typeof(PositionComponent), typeof(ColliderComponent), typeof(CarveComponent))]
// No need to remove from map because when we remove something from the map the whole map ceases to exist
class MapInteriorSystem : IReactiveSystem
{
    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        var map = world.GetUniqueMap().Map;
        foreach (var entity in entities)
        {
            TrackEntityOnGrid(map, entity);
        }
    }

    public void OnModified(World world, ImmutableArray<Entity> entities)
    {
        var map = world.GetUniqueMap().Map;
        foreach (var entity in entities)
        {
            TrackEntityOnGrid(map, entity);
        }
    }

    public void OnRemoved(World world, ImmutableArray<Entity> entities) { }

    private void TrackEntityOnGrid(Murder.Core.Map map, Entity e)
    {
        // The global position becomes an integer point, so the boxes are placed on whole
        // coordinates.
        var globalPosition = e.GetGlobalPosition().ToPoint();
        var collider = e.GetCollider();
        foreach (var shape in collider.Shapes)
        {
            var bb = shape.GetBoundingBox().AddPosition(globalPosition);

            map.SetFloorAt(bb.GetCarveBoundingBox(at: 0.15f), 4);
        }
    }
}
