/*
 * Interact always drops from the interactor, not the interacted entity, using the optional
 * configured direction. Drop first updates the target's holding component and then hands the
 * actual release to PickItemInteraction's Drop coroutine.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets.Inventory;
using Road.Components;
using Road.Components.Objects;
using Road.Core.Inventory;
using Road.Services;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.Interactions;

/// <summary>
/// Makes a character drop the item it is holding when interacting with it.
/// </summary>
public readonly struct DropHoldingItemInteraction : IInteraction
{
    public readonly Direction? Direction = null;

    public DropHoldingItemInteraction() { }

    public void Interact(World world, Entity interactor, Entity interacted)
    {
        Drop(world, interactor, Direction);
    }

    /// <summary>
    /// Does nothing when the target holds nothing or is already dropping, which stops a second call
    /// from starting another drop. The held entity is fetched before the component is replaced with
    /// the result of holding.Drop().
    /// </summary>
    public static void Drop(World world, Entity target, Direction? direction)
    {
        if (target.TryGetHoldingItem() is not HoldingItemComponent holding)
        {
            return;
        }

        if (holding.Dropping)
        {
            return;
        }
        
        // Get whatever entity are we currently holding.
        var item = world.TryGetEntity(holding.Item);
        target.SetHoldingItem(holding.Drop());

        Vector2? directionVector = null;
        // A null direction passes a null vector on to the coroutine.
        if (direction.HasValue)
        {
            directionVector = DirectionHelper.ToVector(direction.Value);
        }

        CoroutineServices.RunCoroutine(world, PickItemInteraction.Drop(world, target, item, directionVector));

    }
};
