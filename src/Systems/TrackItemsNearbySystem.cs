/*
 * Runs configured interactions when an inventory item collides with an entity that tracks nearby
 * items. The colliding entity must still exist and carry an inventory item, otherwise the message
 * is ignored. On enter, every action in AnyOnEnter runs first, then the actions keyed to that item
 * in OnEnter; exit does the same with AnyOnExit and OnExit. Each interaction receives the world,
 * the item entity and the tracking entity, in that order.
 */
using System.Collections.Immutable;
using Bang;
using Bang.Entities;
using Bang.Systems;
using Murder.Messages.Physics;
using Road.Components;
using Road.Core.Inventory;
using Road.Services;
using Murder.Utilities;

namespace Road.Systems;

[Filter(typeof(TrackItemsNearbyComponent))]
[Messager(typeof(OnCollisionMessage))]
public class TrackItemsNearbySystem : IMessagerSystem
{
    public void OnMessage(World world, Entity entity, Bang.Components.IMessage message)
    {
        // The Messager attribute limits this system to collision messages, which is what the cast
        // expects.
        var msg = (OnCollisionMessage)message;

        var causer = world.TryGetEntity(msg.EntityId);
        if (causer is null)
            return;

        if (causer.TryGetInventoryItem() is not { } item)
            return;

        var component = entity.GetTrackItemsNearby();

        // Movement values other than enter and exit do nothing.
        switch (msg.Movement)
        {
            case CollisionDirection.Enter:
            {
                // AnyOnEnter may be null; when present, every entry's actions run for any item.
                if (component.AnyOnEnter is { } anyEnterInfo)
                {
                    foreach (var action in anyEnterInfo)
                    {
                        foreach (var interactiveComponent in action.Actions)
                        {
                            interactiveComponent.Interact(world, causer, entity);
                        }
                    }
                }

                // Item-specific actions run after the generic ones; an item with no entry skips
                // this step.
                if (component.OnEnter.TryGetValue(item.Item, out TrackItemEnteredInfo? info))
                {
                    foreach (var interactiveComponent in info.Actions)
                    {
                        interactiveComponent.Interact(world, causer, entity);
                    }
                }

                break;
            }
            case CollisionDirection.Exit:
            {
                if (component.AnyOnExit is { } anyExitInfo)
                {
                    foreach (var action in anyExitInfo)
                    {
                        foreach (var interactiveComponent in action.Actions)
                        {
                            interactiveComponent.Interact(world, causer, entity);
                        }
                    }
                }
                // Exit entries use the same entry type as enter entries, and items without one
                // skip this step.
                if (component.OnExit.TryGetValue(item.Item, out TrackItemEnteredInfo? info))
                {
                    foreach (var interactiveComponent in info.Actions)
                    {
                        interactiveComponent.Interact(world, causer, entity);
                    }
                }

                break;
            }
        }
    }
}
