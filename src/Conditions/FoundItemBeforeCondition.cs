/*
 * Condition that passes the configured item id to the save's FoundItemBefore check; the world
 * argument is not consulted.
 */
using Bang;
using Murder.Attributes;
using Murder.Core;
using Road.Assets;
using Road.Services;

namespace Road.Conditions;

public readonly struct FoundItemBeforeCondition : ICondition
{
    [GameAssetId<ItemAsset>]
    public readonly Guid Item = Guid.Empty;

    public FoundItemBeforeCondition() { }

    public bool IsSatisfiedBy(World world)
    {
        var save = SaveServices.GetOrCreateSave();
        return save.FoundItemBefore(Item);
    }
}
