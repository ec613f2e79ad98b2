/*
 * Drops items from the interacted entity, or from the interactor when there is none, toward the
 * player's position, falling back to the interactor's global position. A coroutine runs three
 * stages in order: a chest loot roll, the single configured item stack, and the list of other
 * stacks, each with its own sound and pause. By default the interacted entity is destroyed right
 * after the coroutine starts. Chest drops read and update the save's first-time and viewed-chest
 * records.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Murder.Attributes;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Components;
using Road.Core;
using Road.Core.Inventory;
using Road.Services;
using System.Collections.Immutable;
using System.Linq;
using System.Numerics;

namespace Road.Interactions;

public readonly struct DropItemInteraction : IInteraction
{
    /// <summary>
    /// When set, the coroutine waits an extra frame at the start and another before the stack drop,
    /// which happens only if Quantity is positive.
    /// </summary>
    public readonly AssetRef<ItemAsset>? Item = null;

    /// <summary>
    /// A value of zero or less skips the configured item stack entirely.
    /// </summary>
    public readonly int Quantity = 0;

    public readonly ImmutableArray<ItemStack> OtherItems = ImmutableArray<ItemStack>.Empty;

    public readonly DropFromChest? Chest = null;

    /// <summary>
    /// Only the interacted entity is destroyed; when interacted is null, nothing is destroyed.
    /// </summary>
    public readonly bool Destroy = true;

    public DropItemInteraction() { }

    public DropItemInteraction(AssetRef<ItemAsset> item, int quantity)
    {
        Item = item;
        Quantity = quantity;
    }
    
    public void Interact(World world, Entity interactor, Entity interacted)
    {
        // Drop to the player, if possible.
        Vector2 position;
        if (world.TryGetUniqueEntityPlayer() is Entity player)
        {
            position = player.GetPosition().ToVector2();
        }
        else
        {
            position = interactor.GetGlobalPosition();
        }

        // The source is the interacted entity when present, so drops come from that object rather
        // than from the one interacting.
        CoroutineServices.RunCoroutine(world, DropAll(world, interacted ?? interactor, position));

        if (Destroy)
        {
            interacted?.Destroy();
        }
    }

    /// <summary>
    /// Either the chest roll runs or the coroutine waits 1.1 seconds, never both, so without chest
    /// settings there is a pause before any custom stacks.
    /// </summary>
    public IEnumerator<Wait> DropAll(World world, Entity source, Vector2 toPosition)
    {
        if (Item is not null)
        {
            yield return Wait.NextFrame;
        }

        if (Chest is DropFromChest properties)
        {
            if (properties.Chest != Guid.Empty && Game.Data.TryGetAsset<ChestAsset>(properties.Chest) is ChestAsset chest)
            {
                // drop the entire item stack contained in the chest.
                bool first = true;
                RoadSaveData save = SaveServices.GetOrCreateSave();
                // Each rolled item drops as a one-unit stack, and the loop stops at the first drop
                // that fails.
                foreach (var item in chest.LootTable.RollSchedule())
                {
                    var dropItem = item;
                    ItemStack drop = new ItemStack(dropItem, 1);

                    bool droppedItems;
                    // ImportantItems drops only the first rolled item: first becomes false after a
                    // successful drop, and the next iteration breaks.
                    if (properties.Properties == DropFromChestProperties.ImportantItems)
                    {
                        // Only drops if it's the first one.
                        if (!first)
                        {
                            break;
                        }

                        droppedItems = ItemServices.DropInventory(world, source, ImmutableArray.Create(drop), toPosition, out _);
                    }
                    else if (properties.Properties == DropFromChestProperties.DuplicatesForFirstTime)
                    {
                        // We will drop this item only once for the first time.
                        if (save.TryGetFirstTimeItemDrop(dropItem.Guid) < 0)
                        {
                            droppedItems = ItemServices.DropInventory(world, source, ImmutableArray.Create(drop), toPosition, out _);
                        }
                        else
                        {
                            droppedItems = true;
                        }
                    }
                    else
                    {
                        droppedItems = ItemServices.DropInventory(world, source, ImmutableArray.Create(drop), toPosition, out _);
                    }

                    // A non-stacking item that can have duplicates is recorded as found. If it
                    // defines a common counterpart, that counterpart is dropped as well, whatever
                    // droppedItems says.
                    if (dropItem.CanGetDuplicate && !dropItem.CanStack)
                    {
                        // This item is the first time we're finding something. Let's remember it next time.
                        save.RecordFirstTimeItemDropIfNecessary(dropItem.Guid, addMultipleTimes: false);

                        if (dropItem.DuplicateCommon.TryGet() is ItemAsset commonDrop)
                        {
                            ItemStack commonItem = new(new AssetRef<ItemAsset>(commonDrop.Guid), 1);
                            ItemServices.DropInventory(world, source, ImmutableArray.Create(commonItem), toPosition, out _);
                        }
                    }

                    // Any successful drop marks the chest as viewed and plays the found sound in
                    // ImportantItems mode, or the normal item sound otherwise.
                    if (droppedItems)
                    {
                        save.SetViewedChestFirstTime(chest.Guid);

                        world.RequestSound(properties.Properties == DropFromChestProperties.ImportantItems ? RoadGame.Sounds.ItemFound : RoadGame.Sounds.Item, toPosition);

                        first = false;
                    }
                    else
                    {
                        GameLogger.Log("Enough item have been dropped from the item stack :)");
                        break;
                    }
                }
            }
        }
        else
        {
            yield return Wait.ForSeconds(1.1f);
        }

        // Handle custom item stack to drop.
        if (Item is not null)
        {
            yield return Wait.NextFrame;

            // Tries over up to 30 frames, requesting the whole stack each time. On the first
            // success it plays a sound, waits 1.4 seconds and stops.
            for (int i = 0; i < 30 && Quantity > 0; ++i)
            {
                if (ItemServices.DropInventory(world, source,
                        ImmutableArray.Create(new ItemStack(Item.Value, Quantity)), toPosition,
                        out var left))
                {
                    world.RequestSound(RoadGame.Sounds.Item, toPosition);
                    yield return Wait.ForSeconds(1.4f);
                    break;
                }

                yield return Wait.NextFrame;
            }
        }

        if (OtherItems.Length > 0)
        {
            // Follows the same retry pattern for OtherItems, with a 0.7 second pause; an empty
            // array skips this stage.
            for (int i = 0; i < 30; ++i)
            {
                if (ItemServices.DropInventory(world, source, OtherItems, toPosition, out _))
                {
                    world.RequestSound(RoadGame.Sounds.Item, toPosition);
                    yield return Wait.ForSeconds(0.7f);
                    break;
                }

                yield return Wait.NextFrame;
            }
        }

        yield return Wait.NextFrame;
    }
}
