/*
 * Condition that holds when the configured item's id is in the save's ItemsEverBought collection;
 * the world argument is not consulted.
 */
using Bang;
using Murder.Attributes;
using Murder.Core;
using Road.Assets;
using Road.Services;

namespace Road.Conditions;

public readonly struct BoughtItemCondition : ICondition
{
    [GameAssetId<ItemAsset>]
    public readonly Guid Item = Guid.Empty;

    public BoughtItemCondition() { }

    public bool IsSatisfiedBy(World world)
    {
        var save = SaveServices.GetOrCreateSave();
        return save.ItemsEverBought.Contains(Item);
    }
}
