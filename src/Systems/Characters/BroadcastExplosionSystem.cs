/*
 * Reactive system that, when an entity gains a BroadcastImminentExplosionComponent, marks nearby
 * alertable entities with an imminent explosion that points at the broadcasting entity's id. It
 * narrows the candidates with a quadtree box query and then keeps only those strictly within the
 * broadcast range.
 */
using Murder.Utilities;
using Murder.Core.Physics;
using Murder.Core.Geometry;
using Bang;
using Bang.Entities;
using System.Collections.Immutable;
using System.Numerics;
using Bang.Systems;
using Road.Components.Ai;

namespace Road.Systems.Characters;

[Watch(typeof(BroadcastImminentExplosionComponent))]
public class BroadcastExplosionSystem : IReactiveSystem
{
    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        Quadtree quadtree = world.GetUniqueQuadtree().Quadtree;
        // One list is reused for every source and cleared before each query.
        List<NodeInfo<Entity>> cache = new();
        foreach (var e in entities)
        {
            Vector2 position = e.GetGlobalPosition();
            var broadcast = e.GetBroadcastImminentExplosion();
            int source = e.EntityId;
            // The quadtree query box is a square of side twice Range centred on the source, as a broad
            // first pass. For example, Range 40 at (100,100) gives a box from (60,60) to
            // (140,140).
            var area = new Rectangle(position - new Vector2(broadcast.Range), new Vector2(broadcast.Range * 2));
            var sqrRange = broadcast.Range * broadcast.Range;

            cache.Clear();
            quadtree.GetCollisionEntitiesAt(area, cache);

            foreach (var n in cache)
            {
                if (!n.EntityInfo.HasCanBeAlerted())
                {
                    continue;
                }

                // Squared distances avoid a square root. Example: Range 40 gives 1600, so an
                // entity 30 away (900) is marked, while one at the box corner (140,140), about
                // 56.6 away (3200), is not.
                if ((position - n.EntityInfo.GetGlobalPosition()).LengthSquared() < sqrRange)
                {
                    n.EntityInfo.SetImminentExplosion(source);
                }

            }
        }
    }

    public void OnModified(World world, ImmutableArray<Entity> entities)
    {
    }

    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {
    }
}
