/*
 * Keeps the player's inventory and chest contents inside the save data, plus the daily buy and
 * sell tallies. Chest lists are stored per chest asset guid in _chests or per world entity in
 * _savedChests, and each is read back through a cache of expanded RuntimeItem arrays; the setters
 * here remove the matching cache entry whenever they replace a list. Inventory edits go through
 * CurrentInventory and then RebuildItemsIndexCache and AfterInventoryModified, which refresh the
 * encumbered buff and tutorial prompts. Pickup reactions such as first-time actions and
 * notifications are kept apart from the raw add, so ReplaceInventory can fire them only for net
 * gains.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Bang.Components;
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Data;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets.Inventory;
using Road.Components;
using Road.Core.Blackboards;
using Road.Core.Inventory;
using Road.Interactions;
using Road.Messages;
using Road.Services;
using static Road.Assets.Inventory.ChestAsset;

namespace Road.Assets
{
    public partial class RoadSaveData : SaveData
    {
        /// <summary>
        /// Serves the cached expansion when present; otherwise, on the first visit to a world
        /// chest, seeds its saved list from startingItems filtered by ItemServices.ShouldAddItem.
        /// It stores that list, then expands it with FetchRuntimeItems and caches the result under
        /// the same key.
        /// </summary>
        internal ImmutableArray<RuntimeItem> FetchAndInitializeChestItems(WorldEntityInfo key, ImmutableArray<OpenChestInteraction.ItemsInChestWithChance>? startingItems = null)
        {
            // Try fetching the cached result and send it back.
            if (_savedChestCache.TryGetValue(key, out var result))
            {
                return result;
            }

            // Fetch from save the saved chest data, if available.
            if (!_savedChests.TryGetValue(key, out var all))
            {
                // The list is stored even when it is empty or startingItems is null, so the chest
                // now counts as initialized and later calls never seed it again.
                all = new();
                if (startingItems != null)
                {
                    foreach (var info in startingItems.Value)
                    {
                        if (ItemServices.ShouldAddItem(this, info))
                        {
                            all.Add(new ItemInfo(info.Guid, info.Quantity));
                        }
                    }
                }
                _savedChests[key] = all;
            }

            // TryAdd leaves any entry already cached for this key untouched.
            result = FetchRuntimeItems(all);
            _savedChestCache.TryAdd(key, result);
            return result;
        }

        public void AddPermanentInventoryModifier(int amount)
        {
            // The permanent modifier accumulates, so adding 2 and then 3 gives 5, whereas
            // SetTemporaryInventoryModifier below replaces its value outright.
            InventoryPermanentSizeModifier += amount;
        }

        public void SetTemporaryInventoryModifier(int amount)
        {
            InventoryTemporarySizeModifier = amount;
        }

        /// <summary>
        /// Recorded guids feed CanDropItem, which refuses a second drop of any guid listed in
        /// UniqueItemDrops.
        /// </summary>
        public void RegisterDrop(Guid guid)
        {
            // Register this drop so we can remember this in the future.
            _droppedItems.Add(guid);

            // Update the time passed for drops.
            LastTimeItemDropped = Game.Now;
        }

        /// <summary>
        /// Read-only twin of FetchAndInitializeChestItems: a world chest with no saved list yields
        /// null and no entry is created for it.
        /// </summary>
        internal ImmutableArray<RuntimeItem>? TryFetchChestItems(WorldEntityInfo key)
        {
            // Try fetching the cached result and send it back.
            if (_savedChestCache.TryGetValue(key, out var result))
            {
                return result;
            }

            // Fetch from save the saved chest data, if available.
            if (!_savedChests.TryGetValue(key, out var all))
            {
                return null;
            }

            result = FetchRuntimeItems(all);
            _savedChestCache.TryAdd(key, result);
            return result;
        }

        internal bool SetChestItems(WorldEntityInfo? worldChestId, Guid chestAssetGuid, IList<RuntimeItem> newItemsList)
        {
            // Zero-quantity and Modifier-tier entries are dropped and the rest sorted by asset
            // guid, so [(B,2),(A,3),(C,0)] is stored as [(A,3),(B,2)].
            var newItems = (from x in newItemsList
                            where x.Quantity > 0
                            where x.Item.Tier != ItemTier.Modifier
                            select new ItemInfo(x.AssetGuid, x.Quantity)).OrderBy(i => i.AssetGuid).ToList();

            // A non-empty chest asset guid takes precedence over the world id; when neither is
            // usable the call returns false and nothing changes.
            if (chestAssetGuid != Guid.Empty)
            {
                _chests[chestAssetGuid] = newItems;
                _guidChestCache.Remove(chestAssetGuid);
                return true;
            }
            else if (worldChestId is WorldEntityInfo worldChest)
            {
                _savedChests[worldChest] = newItems;
                _savedChestCache.Remove(worldChest);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Unlike the list overload, this copies entries verbatim with no filtering or sorting and
        /// gives no result when neither id is usable.
        /// </summary>
        internal void SetChestItems(WorldEntityInfo? worldChestId, Guid chestAssetGuid, ImmutableArray<ItemsInChest> newItems)
        {
            List<ItemInfo> items = new();
            for (int i = 0; i < newItems.Length; ++i)
            {
                var newItem = newItems[i];
                items.Add(new ItemInfo(newItem.Guid, newItem.Quantity));
            }

            if (chestAssetGuid != Guid.Empty)
            {
                _chests[chestAssetGuid] = items;
                _guidChestCache.Remove(chestAssetGuid);
                return;
            }
            else if (worldChestId is WorldEntityInfo worldChest)
            {
                _savedChests[worldChest] = items;
                _savedChestCache.Remove(worldChest);
                return;
            }
        }

        /// <summary>
        /// New entries are appended rather than merged, so adding (A,1) to a chest holding (A,2)
        /// leaves two separate A entries.
        /// </summary>
        internal void AddChestItems(WorldEntityInfo? worldChestId, Guid chestAssetGuid, IList<ItemsInChest> newItems)
        {
            List<ItemInfo>? items = new();
            if (chestAssetGuid != Guid.Empty && !_chests.TryGetValue(chestAssetGuid, out items))
            {
                // A chest asset that was never saved starts from the asset's own starting items.
                items = FetchChestItemsFromAsset(chestAssetGuid);
            }
            if (worldChestId is WorldEntityInfo worldChest)
            {
                _savedChests.TryGetValue(worldChest, out items);
            }

            // Falls back to an empty list when no stored list was found.
            items ??= new();

            for (int i = 0; i < newItems.Count; ++i)
            {
                var newItem = newItems[i];
                items.Add(new ItemInfo(newItem.Guid, newItem.Quantity));
            }

            if (chestAssetGuid != Guid.Empty)
            {
                _chests[chestAssetGuid] = items;
                _guidChestCache.Remove(chestAssetGuid);
                return;
            }
            else if (worldChestId is WorldEntityInfo worldChest2)
            {
                _savedChests[worldChest2] = items;
                _savedChestCache.Remove(worldChest2);
                return;
            }
        }

        /// <summary>
        /// Returns true once a chest list has been changed and false when no chest can be
        /// identified. An asset chest that was never saved is seeded from its asset first.
        /// </summary>
        public bool RemoveItemFromChest(WorldEntityInfo? worldChestId, Guid chestAssetGuid, Guid itemGuid, int quantity, bool removeOnZero)
        {
            List<ItemInfo>? items = null;
            if (chestAssetGuid != Guid.Empty)
            {
                if (!_chests.TryGetValue(chestAssetGuid, out items))
                {
                    items = FetchChestItemsFromAsset(chestAssetGuid);
                }

                RemoveItemsFromList(itemGuid, quantity, removeOnZero, ref items);
                _guidChestCache.Remove(chestAssetGuid);
                return true;
            }
            else if (worldChestId is WorldEntityInfo worldChest)
            {
                // At this point we're not able to update dynamic assets since they're dynamic...
                // So we're just going to have to decrease their inventory.
                if (!_savedChests.TryGetValue(worldChest, out items))
                {
                    // World chests cannot be rebuilt from an asset, so a missing saved list is
                    // logged and reported as failure.
                    GameLogger.Error($"Attempted to remove item from non-existent chest {worldChest.EntityId}.");
                    return false;
                }

                RemoveItemsFromList(itemGuid, quantity, removeOnZero, ref items);

                _savedChestCache.Remove(worldChest);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Walks matching entries from the end of the list. If an entry holds more than is still to
        /// be removed, it is reduced and the walk stops, so (A,5) less 3 becomes (A,2). Otherwise
        /// the entry is either removed (removeOnZero) or set to zero and the walk stops. For
        /// example, (A,2) less 3 without removeOnZero becomes (A,0).
        /// </summary>
        private static void RemoveItemsFromList(Guid itemGuid, int quantity, bool removeOnZero, ref List<ItemInfo> items)
        {
            int remainingQuantity = quantity;
            for (int i = items.Count - 1; i >= 0 && i < items.Count; --i)
            {
                ItemInfo info = items[i];
                if (info.AssetGuid == itemGuid)
                {
                    // Remove this item from the list.
                    if (info.Quantity > remainingQuantity)
                    {
                        items[i] = new ItemInfo(info.AssetGuid, info.Quantity - remainingQuantity);
                        break;
                    }

                    if (removeOnZero)
                    {
                        items.RemoveAt(i);
                        i++; // Make sure to stay with the same index since we removed from it.
                    }
                    else
                    {
                        items[i] = new ItemInfo(info.AssetGuid, 0);
                        break;
                    }

                    // Only the removed entry's quantity is subtracted, leaving the rest for
                    // earlier matching entries.
                    remainingQuantity -= info.Quantity;
                }
            }
        }

        /// <summary>
        /// Copies ChestAsset.StartingItems one to one into a fresh list, with quantities unchanged.
        /// </summary>
        private static List<ItemInfo> FetchChestItemsFromAsset(Guid chestAssetGuid)
        {
            var newItems = new List<ItemInfo>();
            // We will initialize it with the items from the base chest
            // and reduce because we fetched one item.
            var chestAsset = Game.Data.GetAsset<ChestAsset>(chestAssetGuid);
            for (int i = 0; i < chestAsset.StartingItems.Length; ++i)
            {
                var newItem = chestAsset.StartingItems[i];
                newItems.Add(new ItemInfo(newItem.Guid, newItem.Quantity));
            }

            return newItems;
        }

        /// <summary>
        /// Computes what each incoming stack gains over the current inventory, clears the
        /// inventory, re-adds everything, and runs pickup reactions only for the gains. Holding A×2
        /// and receiving A×5 reacts to 3; holding A×5 and receiving A×3 reacts to nothing.
        /// </summary>
        internal void ReplaceInventory(Bang.World world, Entity interactor, IList<RuntimeItem> newItems)
        {
            // Record the old values (if equal).
            _newItemsReplaced.Clear();
            foreach (var item in newItems)
            {
                // This lookup must happen before RemoveAllItems below, since it reads the old
                // quantities.
                if (TryGetItem(item.AssetGuid, out var info))
                {
                    if (info.Quantity >= item.Quantity)
                    {
                        continue;
                    }
                    _newItemsReplaced[item.AssetGuid] = new ItemInfo(info.AssetGuid, item.Quantity - info.Quantity);
                    continue;
                }

                // Items not held before count their whole quantity as gained.
                _newItemsReplaced[item.AssetGuid] = new ItemInfo(item.AssetGuid, item.Quantity);
            }

            CurrentInventory.RemoveAllItems();
            foreach (var item in newItems)
            {
                var acquiredItem = new ItemServices.AcquiredItemInformation(item.AssetGuid) { Quantity = item.Quantity, Target = interactor, Item = item.Item };
                // The plain add runs no reactions; the stored gain decides whether and how many
                // are applied next.
                AddItemToInventory(world, acquiredItem);
                if (_newItemsReplaced.TryGetValue(item.AssetGuid, out var info))
                {
                    acquiredItem = acquiredItem with { Quantity = info.Quantity };
                    ApplyReactionsOnNewItem(world, acquiredItem);
                }
            }

            // Go through equipment and unequip the ones we don't have anymore.
            for (int i = 0; i < _equippedItems.Length; ++i)
            {
                // Equipment slot index i maps to a slot through ItemServices.ToArmour, and
                // Guid.Empty marks an empty slot.
                Guid equippedItem = _equippedItems[i];
                if (equippedItem != Guid.Empty)
                {
                    if (!HasItem(equippedItem))
                    {
                        // Unequip this.
                        EquipmentSlot equipmentSlot = ItemServices.ToArmour(i);
                        EquipItem(world, equipmentSlot, Guid.Empty);
                    }
                }
            }

            // If the pocket item is no longer held, the hotbar is cleared as well.
            Guid pocket = Pocket;
            if (!HasItem(pocket))
            {
                UnequipHotbar(world);
            }

            // Run once more after the unequips so the buff and tutorial checks see the final
            // state.
            AfterInventoryModified(world, interactor);
        }

        /// <summary>
        /// Reactions and notifications run only after a successful add; an item with no resolvable
        /// asset returns false with neither.
        /// </summary>
        public bool AddItemToInventoryAndNotify(Bang.World world, ItemServices.AcquiredItemInformation info)
        {
            bool added = AddItemToInventory(world, info);
            if (!added)
            {
                return false;
            }

            ApplyReactionsOnNewItem(world, info);
            return added;
        }

        /// <summary>
        /// Adds the stack without pickup reactions. Swords are equipped when no sword is equipped
        /// yet, and Pocket_Hands items ask for the Equip tutorial.
        /// </summary>
        private bool AddItemToInventory(Bang.World world, ItemServices.AcquiredItemInformation info)
        {
            // Fetch the item attached to this asset.
            if (info.FetchItem() is not Item item)
            {
                GameLogger.Error($"How did we receive item {info.Id} and could not find it?");
                return false;
            }

            CurrentInventory.AddItemToInventory(info);

            if (item.Slot == EquipmentSlot.Sword)
            {
                EquipItemIfNoneEquipped(world, info.Id);
            }
            else if (item.Slot == EquipmentSlot.Pocket_Hands)
            {
                SaveServices.RequestTutorial(Tutorial.Equip);
            }

            RebuildItemsIndexCache();
            AfterInventoryModified(world, info.Target);
            return true;
        }

        /// <summary>
        /// Forces the held count to exactly info.Quantity. Holding 5 with a target of 3 removes 2
        /// through RemoveItem; holding 2 with a target of 5 adds 3; holding none with a target of 4
        /// adds 4. No pickup reactions run on either path.
        /// </summary>
        public bool KeepItemAtQuantity(Bang.World world, ItemServices.AcquiredItemInformation info)
        {
            int quantityLeft = info.Quantity;

            // See if we have any existing items in our inventory.
            if (CurrentInventory.TryGetItem(info.Id, out var itemInfo))
            {
                // If we have the item, adjust the quantity as needed.
                if (itemInfo.Quantity == quantityLeft)
                {
                    return true;
                }
                else if (itemInfo.Quantity > quantityLeft)
                {
                    return RemoveItem(world, info.Id, itemInfo.Quantity - quantityLeft);
                }
                quantityLeft -= itemInfo.Quantity;
            }

            // If we're here, we don't have enough of the item in our inventory, so add the difference.
            CurrentInventory.AddItemToInventory(info with { Quantity = quantityLeft });

            RebuildItemsIndexCache();
            AfterInventoryModified(world, info.Target);
            return true;
        }

        private bool ApplyReactionsOnNewItem(Bang.World world, ItemServices.AcquiredItemInformation info)
        {
            // HashSet.Add is true only the first time a guid is seen, and it is recorded before
            // the target check below. So an item first gained without a target counts as found and
            // never gets its first-time action later.
            bool found = _itemsFound.Add(info.Id);

            // With no target the item is not fetched, so the method returns false and runs no
            // actions or messages.
            Item? item = info.Target == null ? null: info.FetchItem();
            if (item is not Item itemAsset)
            {
                return false;
            }

            if (found && !info.Flags.HasFlag(ItemFoundProperties.SkipFirstTimeInteraction))
            {
                itemAsset.DoFirstTimePickupAction(world, info.Target, info.ItemEntity);
            }

            // The regular pickup action runs on every acquisition, first or not.
            itemAsset.DoPickupAction(world, info.Target, info.ItemEntity);

            if (info.ForceSkipNotification)
            {
                return true;
            }

            // Send notification!
            info.Target.SendBottomUiNotificationMessage(info.Id, info.Quantity);

            if (found && !itemAsset.HideNewItemNotification && info.Target != null)
            {
                info.Target.SendItemFoundMessage(info.Id, info.Type, info.Flags);
            }

            return true;
        }

        /// <summary>
        /// Returns true only the first time a guid is reported; repeats return false.
        /// </summary>
        public bool OnItemConsumed(Guid itemConsumed)
        {
            if (!_itemsConsumed.Add(itemConsumed))
            {
                return false;
            }

            return true;
        }

        public bool RemoveAllInventoryItems(Bang.World world)
        {
            // Drop actions and unequips run per entry before the inventory is cleared. Entries
            // whose asset cannot be resolved are skipped here but still cleared.
            foreach (ItemInfo info in CurrentInventory.Items)
            {
                if (Game.Data.TryGetAsset<ItemAsset>(info.AssetGuid)?.Item is not Item itemAsset)
                {
                    continue;
                }
                ApplyOnItemRemoved(world, itemAsset);
                UnequipItem(world, info.AssetGuid, itemAsset.Slot);
            }

            CurrentInventory.RemoveAllItems();
            RebuildItemsIndexCache();
            AfterInventoryModified(world, null);
            return true;
        }

        /// <summary>
        /// CurrentInventory.RemoveItem returns the count left, and only when that reaches zero does
        /// the item's drop action run and its slot get unequipped. The method returns false when
        /// the asset for an emptied item cannot be found.
        /// </summary>
        public bool RemoveItem(Bang.World world, Guid guid, int quantity = 1)
        {
            int remaining = CurrentInventory.RemoveItem(guid, quantity);
            if (remaining == 0)
            {
                var item = Game.Data.TryGetAsset<ItemAsset>(guid);
                if (item?.Item is not Item itemAsset)
                {
                    return false;
                }

                ApplyOnItemRemoved(world, itemAsset);
                UnequipItem(world, guid, itemAsset.Slot);
            }

            RebuildItemsIndexCache();
            AfterInventoryModified(world, null);
            return true;
        }

        /// <summary>
        /// Drop actions always target the unique player entity; without one nothing runs and false
        /// is returned.
        /// </summary>
        private bool ApplyOnItemRemoved(Bang.World world, Item item)
        {
            if (world.TryGetUniqueEntityPlayer() is not Entity target)
            {
                return false;
            }

            item.DoDropAction(world, target, null);
            return true;
        }

        /// <summary>
        /// When no target is given it falls back to the unique player entity. The encumbered buff
        /// is added while encumbered and removed otherwise.
        /// </summary>
        private void AfterInventoryModified(Bang.World world, Entity? target)
        {
            var stats = LibraryServices.GetRoadLibrary();
            target ??= world.TryGetUniqueEntityPlayer();

            // The complaint fires only when AddBuff returns true.
            if (IsEncumbered() && AddBuff(world, target, stats.Buffs.Encumbered.Guid))
            {
                PlayerServices.ComplainOnEncumbered(this, target);
            }

            if (!IsEncumbered())
            {
                RemoveBuff(world, target, stats.Buffs.Encumbered.Guid);
            }

            if (TutorialBlackboard.Equip)
            {
                // hasGun stays true only when no held item sits in the Pocket_Hands slot; in that
                // case the Equip tutorial is requested immediately rather than on the next tick.
                bool hasGun = true;
                foreach (var item in CurrentInventory.Items)
                {
                    if (GetItem(item.AssetGuid) is RuntimeItem runtime)
                    {
                        if (runtime.Item.Slot == EquipmentSlot.Pocket_Hands)
                        {
                            hasGun = false;
                            break;
                        }
                    }
                }

                if (hasGun)
                {
                    SaveServices.RequestTutorial(Tutorial.Equip, nexttick: false);
                }
            }

            if (TutorialBlackboard.UseItem)
            {
                if (!IsSlotEquipped(EquipmentSlot.Pocket_Hands))
                {
                    SaveServices.RequestTutorial(Tutorial.UseItem, nexttick: false);
                }
            }

            TutorialServices.UpdateInventoryStatus();
        }

        private void RebuildItemsIndexCache()
        {
            CurrentInventory.RebuildItemsIndexCache();
        }

        public RuntimeItem? GetItem(Guid item)
        {
            if (TryGetItem(item, out var result))
            {
                // Builds a single RuntimeItem with the total quantity, not split into stacks the
                // way FetchRuntimeItemsInternal does.
                return new RuntimeItem(result.AssetGuid, result.Quantity);
            }

            return null;
        }

        public int GetItemQuantity(Guid item)
        {
            if (TryGetItem(item, out var result))
            {
                return result.Quantity;
            }

            return 0;
        }

        public bool HasItem(Guid item)
        {
            // Entries can sit at zero quantity, so having one is not enough to count as holding
            // the item.
            return TryGetItem(item, out var info) && info.Quantity > 0;
        }

        public bool HasItems(ItemStack items)
        {
            if (!TryGetItem(items.Item.Guid, out var result))
            {
                return false;
            }

            // Compares against the total held count, so a stack asking for 3 is met by holding 3
            // or more.
            return (result.Quantity >= items.Quantity);
        }

        public ImmutableArray<RuntimeItem> FetchItems()
        {
            return CurrentInventory.FetchItems(this);
        }

        /// <summary>
        /// Returns the position of the first stack for this guid in the flattened FetchItems list,
        /// or -1 when absent.
        /// </summary>
        public int FetchIndexOfRuntimeItem(Guid guid)
        {
            var items = FetchItems();
            for (int i = 0; i < items.Length; ++i)
            {
                if (items[i].AssetGuid == guid)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Splits one entry into stacks of MaxStack. Quantity 25 with MaxStack 10 gives 2 full
        /// stacks and a partial of 5, so three items of 10, 10 and 5. An unknown asset gives an
        /// empty array.
        /// </summary>
        public RuntimeItem[] FetchRuntimeItemsInternal(ItemInfo info)
        {
            if (Game.Data.TryGetAsset<ItemAsset>(info.AssetGuid)?.Item is not Item itemAsset)
            {
                return Array.Empty<RuntimeItem>();
            }

            BlackboardHelpers.FormatText(RoadDialogueServices.GetItemDescription(itemAsset), BlackboardHelpers.FormatTextFlags.None, out var description);

            // The equipped slot goes only on the first stack, so the item shows as equipped once.
            EquipmentSlot slot = IsItemEquipped(info.AssetGuid, itemAsset) ? itemAsset.Slot : EquipmentSlot.None;

            var fullStacks = Calculator.FloorToInt((float)info.Quantity / (float)itemAsset.MaxStack);
            var partial = info.Quantity % itemAsset.MaxStack;

            int maxCount = fullStacks + (partial > 0 ? 1 : 0);
            var result = new RuntimeItem[maxCount];
            int i = 0;
            while (i < fullStacks)
            {
                result[i] = new RuntimeItem(itemAsset, info.AssetGuid, itemAsset.MaxStack)
                { EquipmentSlot = slot, Description = description };
                i++;

                // Only set the slot at the beginning.
                slot = EquipmentSlot.None;
            }

            if (partial != 0)
            {
                result[i] = new RuntimeItem(itemAsset, info.AssetGuid, partial)
                { EquipmentSlot = slot, Description = description };
            }

            // A zero-quantity entry still yields one item with count 0, so it stays visible.
            if (maxCount == 0)
            {
                // Just fill a fake 0 count item.
                result = new RuntimeItem[1] { new RuntimeItem(itemAsset, info.AssetGuid, 0) { EquipmentSlot = slot, Description = description } };
            }

            return result;
        }

        /// <summary>
        /// Concatenates the stack split of every entry in order into one immutable array.
        /// </summary>
        private ImmutableArray<RuntimeItem> FetchRuntimeItems(IEnumerable<ItemInfo> items)
        {
            var builder = ImmutableArray.CreateBuilder<RuntimeItem>();
            foreach (var item in items)
            {
                // Add multiple RuntimeItem
                builder.AddRange(FetchRuntimeItemsInternal(item));
            }
            return builder.ToImmutable();
        }

        public void SellPendingItems()
        {
            var stats = LibraryServices.GetRoadLibrary();
            bool sellCrops = HasTodo(stats.Todo.SellCrops);
            foreach ((Guid guid, ItemBuyOrSellInformation info) in AmountItemsSoldOnDay)
            {
                _itemsEverSold.Add(guid);
                AcquireGold(info.Amount * info.Price);

                if (sellCrops)
                {
                    if (Game.Data.TryGetAsset<ItemAsset>(guid)?.Item.IsCrop ?? false)
                    {
                        ToDoServices.CompleteTodo(null, stats.Todo.SellCrops);
                    }
                }
            }

            // The blackboard flag is set only on the first day anything is sold.
            if (AmountItemsSoldOnDay.Any() && !GameplayBlackboard.SoldAnything)
            {
                BlackboardTracker.SetValue("Gameplay", "SoldAnything", true, null);
            }

            // Clear items
            SetChestItems(null, stats.SellChest, ImmutableArray<ItemsInChest>.Empty);
        }

        /// <summary>
        /// Resets both daily tallies and empties the _sellmartChest list.
        /// </summary>
        private void ClearItemsShoppingOnDay()
        {
            AmountItemsBoughtOnDay.Clear();
            AmountItemsSoldOnDay.Clear();

            // Clear items
            SetChestItems(null, _sellmartChest, ImmutableArray<ItemsInChest>.Empty);
        }

        /// <summary>
        /// Replaces the whole pending sale; repeated guids are summed, so two A stacks of 10 and 5
        /// give Amount 15.
        /// </summary>
        public void SetPendingSellItems(List<RuntimeItem> items)
        {
            AmountItemsSoldOnDay.Clear();
            foreach (var item in items)
            {
                SetPendingSellItem(item);
            }
        }

        public void SetPendingSellItem(RuntimeItem item)
        {
            Guid guid = item.AssetGuid;
            int quantity = item.Quantity;
            {
                if (AmountItemsSoldOnDay.TryGetValue(guid, out var info))
                {
                    AmountItemsSoldOnDay[guid] = info with { Amount = info.Amount + quantity };
                    return;
                }
                // The sell price is captured when a guid is first entered; later additions keep
                // it, and an unknown asset counts as 0.
                int price = Game.Data.TryGetAsset<ItemAsset>(guid)?.Item.SellPrice ?? 0;
                AmountItemsSoldOnDay.Add(guid, new ItemBuyOrSellInformation(quantity, price));
            }
        }

        public bool HasSoldItem(Guid item)
        {
            return _itemsEverSold.Contains(item);
        }

        /// <summary>
        /// Adds to the day's tally with the buy price captured on first entry, an unknown asset
        /// counting as 0, then records the guid as ever bought.
        /// </summary>
        public void RecordItemBought(Guid guid, int quantity)
        {
            if (AmountItemsBoughtOnDay.TryGetValue(guid, out var info))
            {
                AmountItemsBoughtOnDay[guid] = info with { Amount = info.Amount + quantity };
            }
            else
            {
                int price = Game.Data.TryGetAsset<ItemAsset>(guid)?.Item.Price ?? 0;
                AmountItemsBoughtOnDay.Add(guid, new ItemBuyOrSellInformation(quantity, price));
            }

            ItemsEverBought.Add(guid);

            TutorialServices.OnItemBought(guid);
        }

        public bool BuyItem(Bang.World world, Guid guid, Item item, int quantity, Entity? target = null)
        {
            // Gold cost is the unit buy price times the quantity, so 3 items at 10 cost 30.
            int goldCost = GetItemBuyPrice(guid, item) * quantity;
            if (GoldPoints < goldCost)
            {
                return false;
            }

            if (item.PriceInItems is ImmutableArray<ItemStack> itemCost)
            {
                // Both the gold check and the item-cost check happen before anything is spent.
                if (!ItemServices.HasItems(this, itemCost, new ItemServices.InventoryInformation(world)))
                {
                    return false;
                }
            }

            if (!SpendGold(goldCost))
            {
                return false;
            }

            // At this point customer has gold AND the proper item already (if any).
            if (item.PriceInItems is ImmutableArray<ItemStack> itemSacrificeInPlaceOfGold)
            {
                // Item costs are removed once per purchase, independent of quantity.
                foreach (var cost in itemSacrificeInPlaceOfGold)
                {
                    RemoveItem(world, cost.Item.Guid, cost.Quantity);
                }
            }

            // Proceed to add item.
            var info = new ItemServices.AcquiredItemInformation(guid) { Quantity = quantity, Target = target, Item = item, Type = ItemFoundType.Bought };
            // Tagged as Bought, so the found message reports the purchase type.
            AddItemToInventoryAndNotify(world, info);
            RecordItemBought(guid, quantity);
            return true;
        }

        public int GetItemBuyPrice(Guid guid, Item item)
        {
            if (ItemOnSaleOfTheDay == guid)
            {
                // The item on sale today costs half, rounded, so a price of 15 becomes 8.
                return Calculator.RoundToInt(item.Price * 0.5f);
            }

            return item.Price;
        }

        internal bool CanDropItem(Guid guid)
        {
            // Only guids in UniqueItemDrops are limited; they can be dropped once, as recorded by
            // RegisterDrop.
            if (LibraryServices.GetRoadLibrary().UniqueItemDrops.Contains(guid))
            {
                if (_droppedItems.Contains(guid))
                {
                    return false;
                }
            }

            return true;
        }

        public bool HasReadItemDescription(Guid guid)
        {
            return _itemsReadDescriptions.Contains(guid);
        }

        public bool SetReadItemDescription(Guid guid)
        {
            // Returns true only when the description had not been marked as read before.
            return _itemsReadDescriptions.Add(guid);
        }

        /// <summary>
        /// Reverting discards the temporary inventory; otherwise one is created if missing. Only a
        /// real switch unequips the Pocket_Hands slot and refreshes caches and status.
        /// </summary>
        public void SwitchToTemporaryInventory(Bang.World world, bool revert)
        {
            bool hadChanged = false;
            if (revert)
            {
                if (_tempInventory != null)
                {
                    hadChanged = true;
                }

                _tempInventory = null;
            }
            else
            {
                if (_tempInventory == null)
                {
                    hadChanged = true;
                }

                _tempInventory ??= new InventoryData();
            }

            if (hadChanged)
            {
                UnequipSlot(world, EquipmentSlot.Pocket_Hands);

                RebuildItemsIndexCache();
                AfterInventoryModified(world, null);
            }
        }

        public int Level
        {
            get
            {
                // A value of zero or less means not computed yet, so UpdateLevel runs; if it
                // leaves _level at 0, every read runs it again.
                if (_level > 0)
                {
                    return _level;
                }

                UpdateLevel();
                return _level;
            }
        }

        /// <summary>
        /// Scales and rounds the experience, so 10 with a multiplier of 1.5 gives 15.
        /// </summary>
        public int GetExperienceAfterMultiplier(int experience) => Calculator.RoundToInt(experience * _experienceMultiplier);

    }
}
