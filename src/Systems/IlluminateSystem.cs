/*
 * Tracks which light entities illuminate each entity they collide with. On Enter, the colliding
 * entity adds this light's id to its Illuminated component, and if it has InteractOnIlluminate it
 * receives an interact message; with RemoveAfter set, that happens only once. On any other
 * movement, the entity keeps Illuminated while another active light in its collision cache still
 * touches it, and it loses the component only when no light remains.
 */
using Microsoft.Xna.Framework.Input;
using Murder.Core;
using Bang.Contexts;
using Bang.Systems;
using Murder.Components;
using Murder.Diagnostics;
using Bang.Components;
using Murder.Utilities;
using Microsoft.Xna.Framework;
using Bang;
using Bang.Entities;
using Murder.Messages.Physics;
using Murder.Messages;
using Murder;


using Road.Components;

namespace Road.Systems;

[Filter(typeof(IlluminateComponent))]
[Messager(typeof(OnCollisionMessage))]
class IlluminateSystem : IMessagerSystem
{
    public void OnMessage(World world, Entity entity, IMessage message)
    {
        var onCollisionMessage = (OnCollisionMessage)message;
        var source = world.TryGetEntity(onCollisionMessage.EntityId);
        if (source is null)
            return;

        IlluminatedComponent? illuminated = source.TryGetIlluminated();

        if (onCollisionMessage.Movement == CollisionDirection.Enter)
        {
            if (illuminated is not null)
            {
                // With adds this light's id to the existing component; otherwise a new component
                // is built from this id alone.
                source.SetIlluminated(illuminated.Value.With(entity.EntityId));
            }
            else
            {
                source.SetIlluminated(entity.EntityId);
            }

            if (source.TryGetInteractOnIlluminate() is InteractOnIlluminateComponent interact)
            {
                source.SendInteractMessage();

                if (interact.RemoveAfter)
                {
                    source.RemoveInteractOnIlluminate();
                }
            }

            return;
        }

        // The leave path needs the collision cache to find other lights; without it, a warning is
        // logged and Illuminated is left unchanged.
        if (source.TryGetCollisionCache() is not CollisionCacheComponent collisionCache)
        {
            GameLogger.Warning($"Entity({source.EntityId}) with no CollisionCache, is this intended?");
            return;
        }

        // still lit by another active light?
        foreach (int otherId in collisionCache.CollidingWith)
        {
            if (otherId != entity.EntityId)
            {
                var other = world.TryGetEntity(otherId);
                if (other is not null && other.IsActive && other.HasIlluminate())
                {
                    // For example, with ids {5}, when light 5 leaves while light 7 still collides,
                    // Without leaves nothing, so the component is rebuilt from id 7.
                    if (illuminated?.Without(entity.EntityId) is IlluminatedComponent kept)
                    {
                        source.SetIlluminated(kept);
                    }
                    else
                    {
                        source.SetIlluminated(otherId);
                    }

                    return;
                }
            }
        }

        // No other active light is colliding, but ids recorded earlier may remain after this one
        // is dropped; only when none remain is the component removed.
        IlluminatedComponent? remaining = illuminated?.Without(entity.EntityId);
        if (remaining is IlluminatedComponent stillIlluminated)
        {
            source.SetIlluminated(stillIlluminated);
            return;
        }

        source.RemoveIlluminated();
    }
}
