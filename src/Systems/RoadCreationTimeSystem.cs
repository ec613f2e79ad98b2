/*
 * Sets CreatedAt to Game.Now on entities when an ArchedProjectile component is added to them. The
 * filter excludes entities that already have CreatedAt. Modifying or removing the projectile
 * component does nothing.
 */
using Bang;
using Bang.Contexts;
using Bang.Systems;
using Murder.Core;
using Murder.Components;
using Bang.Entities;
using System.Collections.Immutable;
using Murder;
using Road.Components.Skills;

namespace Road.Systems;

[Filter(Bang.Contexts.ContextAccessorFilter.NoneOf, typeof(CreatedAtComponent))]
[Watch(typeof(ArchedProjectileComponent))]
class RoadCreationTimeSystem : IReactiveSystem
{
    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        foreach (var e in entities)
        {
            e.SetCreatedAt(Game.Now);
        }
    }

    public void OnModified(World world, ImmutableArray<Entity> entities)
    {
    }

    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {
    }
}
