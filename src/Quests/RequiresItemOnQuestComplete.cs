/*
 * Quest completion rule requiring the save to hold each listed item stack. IsComplete checks every
 * stack against the save and fails on the first missing one, so an empty list always passes.
 * OnComplete takes the items: a single stack goes through GiveItemInteraction with consumeItem
 * set, while several stacks are each removed from the save directly.
 */
using Bang;
using Road.Core;
using Road.Core.Inventory;
using Road.Core.Npcs;
using Road.Interactions;
using Road.Services;
using System.Collections.Immutable;

namespace Road.Quests;

public readonly struct RequiresItemOnQuestComplete : IOnQuestComplete
{
    [Serialize]
    private readonly ImmutableArray<ItemStack> _requirements;

    public RequiresItemOnQuestComplete()
    {
        _requirements = ImmutableArray<ItemStack>.Empty;
    }

    public bool IsComplete(World world, NpcId target)
    {
        var save = SaveServices.GetOrCreateSave();
        foreach (var item in _requirements)
        {
            if (!save.HasItems(item))
            {
                return false;
            }
        }
        return true;
    }

    public bool OnComplete(World world, NpcId target)
    {
        var save = SaveServices.GetOrCreateSave();
        if (_requirements.Length == 1)
        {
            GiveItemInteraction.Trigger(world, target, _requirements[0].Item.Guid, _requirements[0].Quantity, consumeItem: true);
            return true;
        }

        // With an empty list this loop removes nothing and the quest still reports success.
        foreach (var stack in _requirements)
        {
            save.RemoveItem(world, stack.Item.Guid, stack.Quantity);
        }
        return true;
    }
}
