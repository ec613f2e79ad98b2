/*
 * Pairs a source chest asset id with a target chest asset id, and both default to an empty Guid.
 */
using System;
using Murder.Attributes;
using Road.Assets.Inventory;

namespace Road.Interactions;

public readonly struct InventoryChestInfo
{
    [GameAssetId<ChestAsset>]
    public readonly Guid SourceItems;

    [GameAssetId<ChestAsset>]
    public readonly Guid TargetItems;

    public InventoryChestInfo()
    {
        SourceItems = default;
        TargetItems = default;
    }
}
