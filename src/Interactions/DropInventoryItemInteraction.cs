using Bang;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Murder.Attributes;
using Murder.Diagnostics;
using Murder.Helpers;
using Road.Assets;
using Road.Core.Inventory;
using Road.Services;

using System;
using System.Collections.Generic;
using System.Numerics;

namespace Road.Interactions
{
    /// <summary>
    /// Drops an item in a given direction.
    /// </summary>
    public readonly struct DropInventoryItemInteraction : IInteraction
    {
        [GameAssetId(typeof(ItemAsset))]
        public readonly Guid Item = Guid.Empty;

        public DropInventoryItemInteraction() { }

        public void Interact(World world, Entity interactor, Entity interacted)
        {
            // Without a resolvable item asset nothing is removed from the save, so a bad Guid
            // never costs the player an item.
            if (Game.Data.TryGetAsset<ItemAsset>(Item)?.Item is not Item itemInfo)
            {
                GameLogger.Error("Missing a valid item on PickItemInteraction?");
                return;
            }
            // Remove the item from the inventory
            SaveServices.GetOrCreateSave().RemoveItem(world, Item, 1);
            // The inventory count drops by one before the item's own drop action runs, so that
            // action sees the reduced inventory.
            itemInfo.DoDropAction(world, interactor, interacted);
        }

        /// <summary>
        /// Coroutine that throws the entity, waits a quarter second while it is airborne, then
        /// finalizes the drop.
        /// </summary>
        public IEnumerator<Wait> Drop(
            World world, Entity interactor, Entity target, Guid item, Item itemInfo)
        {
            ThrowItem(interactor, target);
            yield return Wait.ForSeconds(0.25f);
            DoDrop(world, interactor, target, item, itemInfo);
        }

        public static void ThrowItem(Entity interactor, Entity itemEntity)
        {
            // Set the actual position of the item in the world.
            itemEntity.SetVerticalPosition(15, -50);

            // Base throw is 150 units along the facing direction; facing right with a velocity of
            // (40, 0) gives (150 + 50, 0) = (200, 0).
            var speed = interactor.GetFacing().Direction.ToVector() * 150;
            // also add the velocity of the player, so if they are running then
            // the prop will still be carried after they drop.
            if (interactor.TryGetVelocity()?.Velocity is Vector2 velocity)
                speed += velocity * 1.25f;

            itemEntity.SetVelocity(speed);
            // The holding item is cleared only after the velocity is set, so the thrown entity
            // already has its launch speed.
            interactor.RemoveHoldingItem();
        }

        public static void DoDrop(World world, Entity interactor,
            Entity itemEntity, Guid itemGuid, Item itemInfo)
        {
            // Remove the item from the inventory
            SaveServices.GetOrCreateSave().RemoveItem(world, itemGuid, 1);

            itemInfo.DoDropAction(world, interactor, itemEntity);
            // Only a child named "Collision" gets its layer changed; an item without one keeps its
            // collider as it was.
            if (itemEntity.TryFetchChild("Collision") is Entity child)
            {
                child.SetCollider(child.GetCollider().SetLayer(1));
            }
        }
    }
}
