/*
 * Shows the watered state of entities with a WetComponent. When the component is added or
 * modified, it plays the "wet" animation if the sprite has one and deactivates the child named
 * "Water". When the component is removed and the entity still lacks it, it plays "dry" if
 * available. It also reactivates the "Water" child, unless the entity is waiting to be picked up.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Core.Geometry;
using Murder.Services;
using Road.Components.Harvest;

using System.Collections.Immutable;

namespace Road.Systems
{
    [Watch(typeof(WetComponent))]
    class WetSystem : IReactiveSystem
    {
        public void OnAdded(World world, ImmutableArray<Entity> entities)
        {
            foreach (var e in entities)
            {
                var sprite = e.TryGetSprite();
                // Sprites without a "wet" animation keep their current animation.
                if (sprite is not null && sprite.Value.HasAnimation("wet"))
                {
                    e.PlaySpriteAnimationNext("wet");
                }

                // Hiding the "Water" child while wet; entities without that child are left alone.
                e.TryFetchChild("Water")?.Deactivate();
            }
        }

        public void OnModified(World world, ImmutableArray<Entity> entities)
        {
            // Repeated SetWet calls, such as each rain check in WetWatcherSystem, refresh the
            // visuals in the same way as the first add.
            ApplyWet(entities);
        }

        private void ApplyWet(ImmutableArray<Entity> entities)
        {
            foreach (var e in entities)
            {
                var sprite = e.TryGetSprite();
                if (sprite is not null && sprite.Value.HasAnimation("wet"))
                {
                    e.PlaySpriteAnimationNext("wet");
                }

                e.TryFetchChild("Water")?.Deactivate();
            }
        }

        public void OnRemoved(World world, ImmutableArray<Entity> entities)
        {
            foreach (var e in entities)
            {
                // If the WetComponent was removed because the plants were just harvested, don't undo the wet.

                if (!e.HasWet()) // Has not been removed by the reset function.
                {
                    var sprite = e.TryGetSprite();
                    // Sprites without a "dry" animation keep their current one.
                    if (sprite is not null && sprite.Value.HasAnimation("dry"))
                    {
                        e.PlaySpriteAnimation("dry");
                    }

                    // Entities already waiting to be picked up do not show the "Water" child
                    // again.
                    if (!e.HasInteractOnButtonPress())
                    {
                        e.TryFetchChild("Water")?.Activate();
                    }
                }
            }
        }
    }
}
