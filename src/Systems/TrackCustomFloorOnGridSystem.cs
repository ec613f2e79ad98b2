/*
 * Writes each custom footsteps area into the map floor grid, so that tiles under its colliders
 * take the area's floor type. Additions, and changes to the collider or footsteps component,
 * repeat the write for that entity. Each write uses every shape's bounding box at the entity's
 * global position, narrowed by GetCarveBoundingBox at 0.15. Removal does nothing.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Assets.Graphics;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Utilities;
using Road.Components;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.Systems;

[Filter(typeof(CustomFootstepsAreaComponent), typeof(ColliderComponent), typeof(CarveComponent))]
[Watch(typeof(ColliderComponent), typeof(CustomFootstepsAreaComponent))]
// No need to remove from map because when we remove something from the map the whole map ceases to exist
public class TrackCustomFloorOnGridSystem : IReactiveSystem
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
        // Position is not watched, so moving an area does not rewrite the grid until its collider
        // or footsteps component changes.
        var globalPosition = e.GetGlobalPosition().ToPoint();
        var collider = e.GetCollider();
        var footstep = e.GetCustomFootstepsArea();
        foreach (var shape in collider.Shapes)
        {
            var bb = shape.GetBoundingBox().AddPosition(globalPosition);

            map.SetFloorAt(bb.GetCarveBoundingBox(at: 0.15f), (int)footstep.FloorType);
        }
    }
}
