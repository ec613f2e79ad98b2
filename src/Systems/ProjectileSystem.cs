/*
 * When a ProjectileComponent is added to an entity that has a collider, its velocity is set from
 * its facing angle times the projectile's speed. If DestroyAfter is set, its destruction is also
 * scheduled at Lifespan from now. Modification and removal of the component do nothing.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using System.Collections.Immutable;
using System.Numerics;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Services;
using Murder.Utilities;
using Murder;
using Road.Components;
using Bang.Systems;

namespace Road.Systems
{
    [Filter(typeof(ProjectileComponent), typeof(ColliderComponent))]
    [Watch(typeof(ProjectileComponent))]
    class ProjectileSystem : IReactiveSystem
    {
        public void OnAdded(World world, ImmutableArray<Entity> entities)
        {
            foreach (var e in entities)
            {
                if (e.TryGetCollider() is not { } collider)
                {
                    continue;
                }

                // we need to make sure the scale is set correctly
                Point point = e.GetGlobalPosition().ToPoint();
                e.FetchScale();

                var projectile = e.GetProjectile();

                // An entity with no facing component fires straight down.
                Vector2 direction = Vector2Helper.Down;
                if (e.TryGetFacing() is { } facingComponent)
                {
                    direction = Vector2Helper.FromAngle(facingComponent.Angle);
                }

                // Velocity magnitude equals Speed, because the direction from the angle is unit
                // length.
                e.SetVelocity(direction * projectile.Speed);

                if (projectile.DestroyAfter)
                {
                    // Destruction is scheduled on the game clock. With Now 10 and Lifespan 2, the
                    // entity is destroyed at 12.
                    e.SetDestroyAtTime(Game.Now + projectile.Lifespan);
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
}
