/*
 * Runs one of two lists of interactions depending on whether the interacted chest holds the
 * required item stacks. The chest's contents come from the save, keyed by the world and the chest
 * entity's id. Either list runs with the unique player as the interactor, not the entity that
 * triggered the interaction.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder;
using Murder.Diagnostics;
using Road.Assets;
using Road.Core.Inventory;
using Road.Services;
using System.Collections.Immutable;

namespace Road.Components;

public readonly struct OnChestItemPlacedInteraction : IInteraction
{
    public readonly ImmutableArray<ItemStack> Items = ImmutableArray<ItemStack>.Empty;
    public readonly ImmutableArray<IInteractiveComponent> OnConditionMet = ImmutableArray<IInteractiveComponent>.Empty;
    public readonly ImmutableArray<IInteractiveComponent> OnConditionNotMet = ImmutableArray<IInteractiveComponent>.Empty;

    public OnChestItemPlacedInteraction()
    {
    }

    public void Interact(Bang.World world, Entity interactor, Entity interacted)
    {
        // Both the chest and the unique player are needed, because the branches pass the player on
        // as the interactor. If either is missing, an error is logged and nothing runs.
        if (interacted == null || world.TryGetUniqueEntityPlayer() is not Entity player)
        {
            GameLogger.Error("Unable to check for item placed interaction on chest.");
            return;
        }
        var save = SaveServices.GetOrCreateSave();
        var worldEntityInfo = new RoadSaveData.WorldEntityInfo(world, interacted.EntityId);
        // A chest with no stored items in the save runs neither list, not even OnConditionNotMet.
        if (save.TryFetchChestItems(worldEntityInfo) is not ImmutableArray<RuntimeItem> data)
        {
            return;
        }

        // Only one of the two lists runs per call, and its interactions run in their declared
        // order.
        if (!ItemServices.HasItemsOnRuntimeList(data, Items))
        {
            foreach (var interactive in OnConditionNotMet)
            {
                interactive.Interact(world, player, interacted);
            }
            return;
        }

        foreach (var interactive in OnConditionMet)
        {
            interactive.Interact(world, player, interacted);
        }
    }
}
