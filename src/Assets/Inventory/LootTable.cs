using System.Collections.Immutable;
using Murder;
using Murder.Assets;
using Murder.Services;
using Murder.Utilities;
using Road.Services;

namespace Road.Assets.Inventory;

/// <summary>
/// What a chest drops when it is opened by a drop interaction: each entry is rolled on its own.
/// </summary>
public readonly struct LootTable
{
    public readonly ImmutableArray<LootTableEntry> Entries = ImmutableArray<LootTableEntry>.Empty;

    public LootTable() { }

    /// <summary>
    /// The entries that pass their chance, in order, once for each unit of their quantity.
    /// </summary>
    public IEnumerable<LootTableEntry> RollSchedule()
    {
        foreach (LootTableEntry entry in Entries)
        {
            if (!Game.Random.TryNextPercentageChance(entry.Chance))
            {
                continue;
            }

            for (int i = 0; i < entry.Quantity; i++)
            {
                yield return entry;
            }
        }
    }
}

public readonly struct LootTableEntry
{
    public readonly AssetRef<ItemAsset> Item = new();

    /// <summary>
    /// Percentage, from 0 to 100.
    /// </summary>
    public readonly float Chance = 100;

    public readonly int Quantity = 1;

    /// <summary>
    /// Whether the item may roll again after it was found: its first drop is recorded and
    /// <see cref="DuplicateCommon"/> drops along with it.
    /// </summary>
    public readonly bool CanGetDuplicate = false;

    /// <summary>
    /// The common item that drops with a duplicate.
    /// </summary>
    public readonly AssetRef<ItemAsset> DuplicateCommon = new();

    public LootTableEntry() { }

    public Guid Guid => Item.Guid;

    public bool CanStack => Item.TryAsset is ItemAsset asset && asset.Item.MaxStack > 1;

    public static implicit operator AssetRef<ItemAsset>(LootTableEntry entry) => entry.Item;
}
