using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Attributes;
using Murder.Core;
using Murder.Diagnostics;
using Murder.Utilities;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Core.Inventory;
using Road.Messages;
using Road.Services;
using Bang;
using System.Collections.Generic;
using System.Collections.Immutable;
using System;

namespace Road.Interactions
{
    public class StoreInventoryManagement : StateMachine
    {
        [Serialize]
        private readonly ImmutableArray<InventoryChestInfo> _chests = [];

        #region Save States

        [Serialize, HideInEditor]
        private int _lastDayChecked = -1;

        #endregion

        public StoreInventoryManagement()
        {
            State(OnTimeSlotChange);
        }

        private IEnumerator<Wait> WaitForChange()
        {
            // Waits one frame after the message so the save's day is updated before it is read.
            yield return Wait.ForMessage<OnTimeSlotChangeMessage>();
            yield return Wait.NextFrame;

            yield return GoTo(OnTimeSlotChange);
        }

        /// <summary>
        /// Refresh the chest items.
        /// </summary>
        private IEnumerator<Wait> OnTimeSlotChange()
        {
            var save = SaveServices.GetOrCreateSave();

            // Are we already on a new day?
            if (_lastDayChecked < save.Time.Day)
            {
                // Comparing with less-than means time going backwards, such as loading an earlier
                // save, causes no refresh.
                _lastDayChecked = save.Time.Day;

                foreach (var info in _chests)
                {
                    Refresh(info);
                }
            }

            yield return GoTo(WaitForChange);
        }

        /// <summary>
        /// Reused between calls to avoid allocation. FetchChestItems refills both caches from the
        /// target chest each call.
        /// </summary>
        private List<RuntimeItem> _targetItemsCache = new();
        private Dictionary<Guid, int> _uniqueItemToIndexCache = new();

        /// <summary>
        /// Refreshes chest items, but ONLY if the item doesn't exist in the target (it never overwrites an existing item).
        /// </summary>
        private bool Refresh(InventoryChestInfo info)
        {
            if (Game.Data.TryGetAsset<ChestAsset>(info.SourceItems) is not ChestAsset sourceChest)
            {
                GameLogger.Warning($"Invalid chest {info.SourceItems} in StoreInventoryManagement.");
                return false;
            }

            if (sourceChest.StartingItems.Length == 0)
            {
                GameLogger.Warning($"Chest {info.SourceItems} is empty in InventoryManagement.");
                return false;
            }

            // Create the source items cache first to avoid unnecessary work.
            ItemServices.FetchChestItems(info.TargetItems, ref _targetItemsCache, ref _uniqueItemToIndexCache);

            bool modifiedAtAll = false;

            // Iterate through every item, so we can find empty slots or increase items that still have slots.
            // Example: You're carrying 3 of X item, but you should have 5 there.
            foreach (var itemInChest in sourceChest.StartingItems)
            {
                if (itemInChest.Properties is ChestAsset.ItemsInChestProperties props)
                {
                    // An item with OnlyWhen conditions is skipped entirely, neither refilled nor
                    // added, while the world does not satisfy them.
                    if (props.OnlyWhen is ImmutableArray<ICondition> condition)
                    {
                        if (!World.IsSatisfied(condition))
                        {
                            continue;
                        }
                    }
                }

                if (_uniqueItemToIndexCache.TryGetValue(itemInChest.Guid, out int index))
                {
                    // Determine if we should actually fill this item.
                    if (_targetItemsCache[index].Quantity >= itemInChest.Quantity)
                    {
                        continue;
                    }

                    // Otherwise, just set this item to refill the inventory!
                    _targetItemsCache[index] = new RuntimeItem(itemInChest.Guid, itemInChest.Quantity);
                }
                else
                {
                    // Add without overwriting:
                    // These items were NOT found in the cache, and are appended to the end of `_targetItemsCache`.
                    _uniqueItemToIndexCache.TryAdd(itemInChest.Guid, _targetItemsCache.Count);
                    // Appending keeps existing indices valid, so the index map recorded just above
                    // stays correct.
                    _targetItemsCache.Add(new RuntimeItem(itemInChest.Guid, itemInChest.Quantity));
                }

                // If we've reached this part of the code, we've made a change to the save file.
                modifiedAtAll = true;
            }

            // If we've changed the inventory, set the new items. This expensive call will save the file.
            if (modifiedAtAll)
            {
                SaveServices.GetOrCreateSave()
                    .SetChestItems(null, info.TargetItems, _targetItemsCache);
            }

            // Returns true even when nothing changed. False means only a missing or empty source
            // chest.
            return true;
        }
    }
}
