/*
 * When this exit system runs, the player entity and every entity still listed in its collision
 * cache are sent Exit collision messages about each other. This lets handlers such as
 * PlayerInsideSystem clear state that is tied to an ongoing overlap.
 */
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Components;
using Murder.Utilities;
using Murder.Messages.Physics;
using Road.Components;

namespace Road.Systems.Physics;

[Filter(typeof(PlayerComponent))]
public class PlayerExitTriggerPhysicsSystem : IExitSystem
{
    public void Exit(Context context)
    {
        if (!context.HasAnyEntity)
        {
            return;
        }

        var playerEntity = context.Entity;
        CollisionCacheComponent? collisionCache = playerEntity.TryGetCollisionCache();

        // With no collision cache there are no overlaps to close, so no messages are sent.
        if (collisionCache is CollisionCacheComponent coll)
        {
            foreach (var entityId in coll.CollidingWith)
            {
                var current = context.World.TryGetEntity(entityId);
                if (current is null)
                {
                    // Skips a missing entity, so later ones in the cache still get Exit
                    // messages.
                    continue;
                }
                playerEntity.SendOnCollisionMessage(entityId, CollisionDirection.Exit);
                current.SendOnCollisionMessage(playerEntity.EntityId, CollisionDirection.Exit);
            }
        }
    }
}
