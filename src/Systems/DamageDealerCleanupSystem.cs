/*
 * Clears the collision cache of each damage-dealing entity when it is activated, so stale
 * collisions are not kept from before it was deactivated. The other reactive callbacks are empty.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder;
using Murder.Utilities;
using Road.Components;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.Systems
{
    [Filter(typeof(DamageDealerComponent))]
    [Watch(typeof(DamageDealerComponent))]
    public class DamageDealerCleanupSystem : IReactiveSystem
    {
        public void OnAdded(World world, ImmutableArray<Entity> entities)
        {
        }

        public void OnModified(World world, ImmutableArray<Entity> entities)
        {
        }

        public void OnRemoved(World world, ImmutableArray<Entity> entities)
        {
        }

        public void OnActivated(World world, ImmutableArray<Entity> entities)
        {
            foreach (var e in entities)
            {
                e.RemoveCollisionCache();
            }
        }
    }
}
