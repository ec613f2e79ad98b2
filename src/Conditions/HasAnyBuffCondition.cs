/*
 * Condition that holds when the save has at least one of the listed buffs. It stops at the first
 * buff found, and an empty list gives false.
 */
using System.Collections.Immutable;
using Bang;
using Murder.Attributes;
using Murder.Core;
using Road.Assets;
using Road.Services;

namespace Road.Conditions;

public readonly struct HasAnyBuffCondition : ICondition
{
    [GameAssetId<BuffAsset>]
    public readonly ImmutableArray<Guid> Buffs = ImmutableArray<Guid>.Empty;

    public HasAnyBuffCondition() { }

    public bool IsSatisfiedBy(World world)
    {
        var save = SaveServices.GetOrCreateSave();

        foreach (var buff in Buffs)
        {
            if (save.HasBuff(buff))
            {
                return true;
            }
        }
        return false;
    }
}
