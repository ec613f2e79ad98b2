/*
 * Condition that holds when the NPC's job fetched from the save has run out of time. For an
 * existing job it is the complement of IsJobOngoingCondition without a recipe filter.
 */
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

public readonly struct IsJobReadyCondition : ICondition
{
    public readonly NpcId Id = NpcId.None;

    public IsJobReadyCondition() { }

    public bool IsSatisfiedBy(World world)
    {
        var save = SaveServices.GetOrCreateSave();
        var info = save.FetchNpcInfo(world, Id);

        if (info.OngoingJob is not Job job)
        {
            return false;
        }

        return job.RemainingTime == 0;
    }
}
