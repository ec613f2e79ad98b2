/*
 * Defines a chest's contents as a game asset: a list of starting entries, each pairing an item id
 * with a quantity and optional roll properties, plus a loot table used for drops.
 */
using System.Collections.Immutable;
using System.Numerics;
using Murder.Assets;
using Murder.Attributes;
using Murder.Core;

namespace Road.Assets.Inventory;

/// <summary>
/// Describes the items a chest starts with.
/// </summary>
public class ChestAsset : GameAsset
{
    public override string EditorFolder => "#\uF494Chest";

    public override char Icon => '\uF494';

    [GameAssetId<ItemAsset>]
    public ImmutableArray<ItemsInChest> StartingItems = ImmutableArray<ItemsInChest>.Empty;

    /// <summary>
    /// What a drop interaction rolls from this chest.
    /// </summary>
    public LootTable LootTable = new();

    /// <summary>
    /// The parameterless constructor leaves Guid empty and Quantity at 1, while
    /// default(ItemsInChest) skips it and leaves Quantity at 0.
    /// </summary>
    public struct ItemsInChest
    {
        [GameAssetId<ItemAsset>]
        public Guid Guid = Guid.Empty;
        public int Quantity = 1;

        public ItemsInChestProperties? Properties = null;

        public ItemsInChest() { }

        public ItemsInChest(Guid guid, int quantity)
        {
            Guid = guid;
            Quantity = quantity;
        }
    }

    public readonly struct ItemsInChestProperties
    {
        /// <summary>
        /// new() gives Chance 1, whereas default(ItemsInChestProperties) skips this constructor and
        /// leaves Chance at 0.
        /// </summary>
        public ItemsInChestProperties()
        {
            Chance = 1;
            Flags = ItemsInChestFlags.None;
            OnlyWhen = null;
        }

        public readonly float Chance;
        public readonly ItemsInChestFlags Flags;
        public readonly ImmutableArray<ICondition>? OnlyWhen;
    }
}
