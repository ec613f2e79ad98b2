/*
 * Immutable data for a message prompt. It holds a style plus whatever content that style shows: a
 * title and description, unlocked items, recipes, buffs, a calendar event or custom info, an NPC,
 * an icon and a quantity. Each constructor fills one scenario and leaves the other values at their
 * defaults, mostly empty arrays or null. WithItem and CreateGiveMessage both look up an item
 * asset's small inventory icon. When the asset cannot be found they fall back to an empty
 * portrait.
 */
using Bang;
using Bang.Entities;
using Murder.Assets;
using Murder.Attributes;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Components;
using Road.Core;
using Road.Core.Inventory;
using System;
using System.Collections.Immutable;
using System.Runtime.InteropServices;

namespace Road.Core;

public readonly struct MessagePromptInfo
{
    public NpcId? Npc { get; init; } = null;

    public readonly MessageStyle Style = MessageStyle.Information;

    [Serialize, HideInEditor]
    public readonly LocalizedString? LocalizedTitle = null;

    /// <summary>
    /// Only the constructor that takes a description and WithItem set this. Every other prompt
    /// leaves it null.
    /// </summary>
    [Multiline, Serialize, HideInEditor]
    public string Description { get; init; } = null!;

    [Serialize, HideInEditor]
    public ImmutableArray<RoadSaveData.ItemInfo> UnlockedItems { get; init; } = ImmutableArray<RoadSaveData.ItemInfo>.Empty;

    [Serialize, HideInEditor]
    public readonly ImmutableArray<AssetRef<CraftingRecipeAsset>> UnlockedRecipes = ImmutableArray<AssetRef<CraftingRecipeAsset>>.Empty;

    public CalendarEventUnlockedInfo? UnlockedCalendar { get; init; } = null;
    
    public CustomInfoUnlocked? UnlockedCustomInfo { get; init; } = null;

    [Serialize, HideInEditor]
    public readonly ImmutableArray<Guid> UnlockedBuffs = ImmutableArray<Guid>.Empty;
    
    // Special scenarios
    [Serialize, HideInEditor]
    public Portrait? Icon { get; init; } = null;

    [Serialize, HideInEditor]
    public int Quantity { get; init; } = 0;

    public MessagePromptInfo() { }

    public MessagePromptInfo(LocalizedString title, string description, MessageStyle style, ImmutableArray<AssetRef<CraftingRecipeAsset>> unlockedRecipes)
    {
        LocalizedTitle = title;
        Description = description;
        Style = style;
        UnlockedRecipes = unlockedRecipes;
    }

    public MessagePromptInfo(LocalizedString title, MessageStyle style, ImmutableArray<Guid> unlockedBuffs)
    {
        LocalizedTitle = title;
        Style = style;
        UnlockedBuffs = unlockedBuffs;
    }

    public MessagePromptInfo(MessageStyle style, NpcId id, Portrait icon, ImmutableArray<RoadSaveData.ItemInfo> unlockedItems)
    {
        Style = style;
        Npc = id;
        Icon = icon;
        UnlockedItems = unlockedItems;
    }

    public MessagePromptInfo(MessageStyle style, CalendarEventUnlockedInfo unlockedCalendar)
    {
        Style = style;
        UnlockedCalendar = unlockedCalendar;
    }

    public MessagePromptInfo(MessageStyle style, CustomInfoUnlocked info)
    {
        Style = style;
        UnlockedCustomInfo = info;
    }

    public MessagePromptInfo(MessageStyle style, int quantity)
    {
        Style = style;
        Quantity = quantity;
    }

    internal MessagePromptInfo WithItem(string description, RoadSaveData.ItemInfo itemInfo)
    {
        // If the asset lookup yields null, the null-coalescing fallback supplies an empty portrait
        // so that Icon always gets a value.
        var icon = new AssetRef<ItemAsset>(itemInfo.AssetGuid).TryAsset?.Item.SmallInventoryIcon ?? new Portrait();
        // Returns a copy whose icon and description come from the new item. The item is appended
        // to the existing unlocked items instead of replacing them, so repeated calls add up. Two
        // calls on a prompt with no items leave two entries and the icon of the second item.
        MessagePromptInfo copy = this with
        {
            Icon = icon,
            Description = description,
            UnlockedItems = UnlockedItems.Add(itemInfo)
        };
        return copy;
    }

    /// <summary>
    /// Builds a YouGaveItem prompt for the given NPC, holding one item entry with the given
    /// quantity.
    /// </summary>
    public static MessagePromptInfo CreateGiveMessage(NpcId id, Guid itemGuid, int quantity)
    {
        var icon = new AssetRef<ItemAsset>(itemGuid).TryAsset?.Item.SmallInventoryIcon ?? new Portrait();
        return new MessagePromptInfo(MessageStyle.YouGaveItem, id, icon, ImmutableArray.Create(new RoadSaveData.ItemInfo(itemGuid, quantity)));
    }
}
