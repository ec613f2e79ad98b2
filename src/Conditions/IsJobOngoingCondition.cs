/*
 * Condition that holds while the NPC's job in the save still has time left, optionally narrowed to
 * jobs whose target is one of the listed recipes.
 */
using System.Collections.Immutable;
using Bang;
using Murder.Attributes;
using Murder.Core;
using Murder.Utilities;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Core;
using Road.Core.Npcs;
using Road.Services;

namespace Road.Conditions;

public readonly struct IsJobOngoingCondition : ICondition
{
    public readonly NpcId Id = NpcId.None;

    [GameAssetId<CraftingRecipeAsset>]
    public readonly ImmutableArray<Guid>? WithAnyRecipe = null;

    public IsJobOngoingCondition() { }

    public bool IsSatisfiedBy(World world)
    {
        var save = SaveServices.GetOrCreateSave();
        var info = save.FetchNpcInfo(world, Id);

        if (info.OngoingJob is not Job job)
        {
            return false;
        }

        // Zero remaining time is the finished state that IsJobReadyCondition looks for, so a
        // finished job no longer counts as ongoing.
        if (job.RemainingTime == 0)
        {
            return false;
        }

        // Null means there is no recipe filter. An empty but present array matches nothing, so the
        // condition is then always false.
        if (WithAnyRecipe is ImmutableArray<Guid> recipes)
        {
            bool found = false;
            foreach (var recipe in recipes)
            {
                if (job.Target == recipe)
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                return false;
            }
        }

        return true;
    }
}
