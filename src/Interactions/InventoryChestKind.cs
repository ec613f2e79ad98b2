/*
 * Immutable chest description that pairs a chest asset id with the slot indices it applies to and
 * its flags, which default to an empty slot list and no flags.
 */
using Murder.Assets;
using Murder.Attributes;
using Murder.Services;
using Road.Assets;
using Road.Assets.Inventory;
using System.Collections.Immutable;

namespace Road.Interactions;

public readonly struct InventoryChestKind
{
    [GameAssetId<ChestAsset>]
    public readonly Guid Chest;

    public readonly ImmutableArray<int> ApplicableSlots = ImmutableArray<int>.Empty;

    public readonly InventoryChestFlags Flags = InventoryChestFlags.None;

    public InventoryChestKind() { }
}
