/*
 * Switches a weighted pressure plate on and off each fixed tick. It sums the Weight of the
 * entities in the collision cache against WeightRequired, and IsPressedComponent remembers the
 * pressed state between ticks.
 */
using Bang;
using Bang.Entities;
using Bang.Systems;
using Murder.Components;
using Murder.Messages;
using Murder.Messages.Physics;
using Murder.Services;
using Murder.Utilities.Attributes;
using Road.Components;
using Road.Messages;
using Road.Systems.Interactions;
using global::System.Diagnostics;

namespace Road.Systems;

[Filter(typeof(InteractOnCollisionWithWeightComponent))]
internal class InteractOnCollisionWithWeightSystem: IFixedUpdateSystem
{
    public void FixedUpdate(Bang.Contexts.Context context)
    {
        foreach (var e in context.Entities)
        {
            int totalWeightRequired = e.GetInteractOnCollisionWithWeight().WeightRequired;

            if (e.TryGetCollisionCache() is not CollisionCacheComponent collisionCache)
            {
                // An entity without a collision cache is skipped; later entities are still
                // processed this tick.
                continue;
            }
            CollisionCacheComponent cache = collisionCache;

            foreach(var collidingWith in cache.GetCollidingEntities(context.World)) 
            { 
                if(collidingWith.TryGetWeight() is WeightComponent weightComponent)
                {
                    // Colliders without a WeightComponent add nothing. Example: with
                    // WeightRequired 3 and colliders of weight 2 and 2, the total reaches -1 on
                    // the second, which presses the plate.
                    totalWeightRequired -= weightComponent.Weight;
                    if (totalWeightRequired <= 0 && !e.HasIsPressed())
                    {
                        // IsPressed is set at once, so later colliders in this loop, and later
                        // ticks, do not send another press message.
                        e.SetIsPressed();
                        e.SendMessage(new InteractMessage(collidingWith));

                    }
                }
            }

            // Release example: if one weight-2 collider leaves, the total stays at 1, so the plate
            // sends an InteractMessage with no interactor and clears IsPressed.
            if (totalWeightRequired > 0 && e.HasIsPressed())
            {
                e.SendMessage(new InteractMessage());
                e.RemoveIsPressed();
            }
        }
    }
}
