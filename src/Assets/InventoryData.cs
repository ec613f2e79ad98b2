/*
 * Stores an inventory as a serialized list of item entries (asset Guid plus quantity), with a
 * serialized map from Guid to list position for lookups. Reads, quantity increases and removals go
 * through that map, and RebuildItemsIndexCache refills it from the list's current order.
 * FetchItems expands the entries into runtime items through the save data and keeps the result
 * until ClearCache runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Bang;
using Road.Core.Inventory;
using Road.Services;
using Murder;
using Murder.Assets;
using Murder.Diagnostics;

namespace Road.Assets;

[Serializable]
public class InventoryData
{
    [Bang.Serialize]
    public readonly List<RoadSaveData.ItemInfo> Items = new();

    /// <summary>
    /// Maps an asset Guid to its position in Items; it is only meaningful while those positions
    /// match the list.
    /// </summary>
    [Bang.Serialize]
    private readonly Dictionary<Guid, int> _itemsToIndex = new();
    
    /// <summary>
    /// Null means FetchItems has not built the array since the last ClearCache.
    /// </summary>
    private ImmutableArray<RuntimeItem>? _cachedItems;

    /// <summary>
    /// In a more traditional design I would make the thing below return
    /// void and the afflicted method would have an item argument instead of
    /// a deconstructed version
    /// </summary>
    /// <param name="guid">The asset Guid of the item</param>
    /// <param name="info">The <see cref="RoadSaveData.ItemInfo"/> of said item</param>
    public bool TryGetItem(Guid guid, out RoadSaveData.ItemInfo info)
    {
        info = default;
        if (!_itemsToIndex.TryGetValue(guid, out var value))
        {
            return false;
        }

        // A stored index outside 0..Count-1 is logged and treated as not found, leaving info at
        // its default.
        if(value >= Items.Count || value < 0)
        {
            GameLogger.Error($"How is the index of the item {guid} bigger than {Items.Count}?");
            return false;
        }

        info = Items[value];
        return true;
    }

    public void AddItemToInventory(ItemServices.AcquiredItemInformation info)
    {
        if (_itemsToIndex.TryGetValue(info.Id, out var index))
        {
            var previousInfo = Items[index];
            // Entries are replaced rather than mutated, e.g. an existing quantity of 3 plus 2
            // acquired stores 5.
            Items[index] = new RoadSaveData.ItemInfo(previousInfo.AssetGuid, previousInfo.Quantity + info.Quantity);

            return;
        }

        var newInfo = new RoadSaveData.ItemInfo(info.Id, info.Quantity);
        Items.Add(newInfo);
    }

    /// <summary>
    /// Returns -1 if the item doesn't exist, otherwise returns the quantity that it has left.
    /// </summary>
    public int RemoveItem(Guid guid, int quantity)
    {
        if (!_itemsToIndex.TryGetValue(guid, out var index))
        {
            return -1;
        }
        
        // Also returns -1 when the asset lookup yields no item.
        if(Game.Data.TryGetAsset<ItemAsset>(guid)?.Item is not {} _)
        {
            return -1;
        }
        
        var item = Items[index];
        Items[index] = new RoadSaveData.ItemInfo(item.AssetGuid, item.Quantity - quantity);

        var newQuantity = Items[index].Quantity;
        // For example, 2 held minus 5 gives -3, so the entry is removed and 0 returned; removal
        // shifts later entries down, so the map is rebuilt.
        if (newQuantity <= 0)
        {
            Items.RemoveAt(index);
            RebuildItemsIndexCache();
            return 0;
        }

        return newQuantity;
        
    }

    public void RemoveAllItems()
    {
        Items.Clear();
        ClearCache();
    }

    public void ClearCache()
    {
        _itemsToIndex.Clear();
        _cachedItems = null;
    }

    public void RebuildItemsIndexCache()
    {
        // Clearing first drops Guids no longer in Items; if a Guid appears twice, its later index
        // wins.
        ClearCache();
        
        for (int i = 0; i < Items.Count; i++)
        {
            var item = Items[i];
            _itemsToIndex[item.AssetGuid] = i;
        }
    }
    
    public ImmutableArray<RuntimeItem> FetchItems(RoadSaveData save)
    {
        if(_cachedItems.HasValue)
        {
            return _cachedItems.Value;
        }

        var builder = ImmutableArray.CreateBuilder<RuntimeItem>();

        foreach (var info in Items)
        {
            // One entry may expand into several runtime items, appended in list order.
            builder.AddRange(save.FetchRuntimeItemsInternal(info));
        }

        _cachedItems = builder.ToImmutable();
        return _cachedItems.Value;
    }
}
