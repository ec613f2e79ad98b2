/*
 * Settings for dropping chest loot: which chest asset to roll and which drop mode to apply,
 * defaulting to All.
 */
using Murder.Attributes;
using Road.Assets.Inventory;

namespace Road.Interactions;

public readonly struct DropFromChest
{
    [GameAssetId<ChestAsset>]
    public readonly Guid Chest = Guid.Empty;

    public readonly DropFromChestProperties Properties = DropFromChestProperties.All;

    public DropFromChest() { }
}
