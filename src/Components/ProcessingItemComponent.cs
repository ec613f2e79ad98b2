/*
 * Tracks an item being processed over a span of time slots. The primary constructor sets the start
 * and the duration. The longer constructor chains to it, then fills in the items to spawn, the
 * harvest properties, the replacement prefab, the drop direction, the experience and the
 * completion interactions. Neither constructor sets CropRecipe or OnReady, so they keep Guid.Empty
 * and null unless init syntax or data supply them.
 */
using Bang.Components;
using Murder.Assets;
using Murder.Attributes;
using Murder.Interactions;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets.Inventory;
using Road.Core;
using Road.Core.Inventory;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.Components;

[HideInEditor]
public readonly struct ProcessingItemComponent(int startTimeInSlots, int durationInSlots) : IComponent
{
    public readonly ImmutableArray<ItemStack> ItemsToSpawn = [];

    public readonly int StartTime { get; init; } = startTimeInSlots;
    public readonly int Duration { get; init; } = durationInSlots;

    [GameAssetId<CraftingRecipeAsset>]
    public readonly Guid CropRecipe { get; init; } = Guid.Empty;

    public readonly AssetRef<PrefabAsset> ReplaceWhenDone = default;

    public readonly Vector2 DropDirection = Vector2Helper.Down;

    public readonly ExperienceInfo Experience = new();

    [Default("Add interaction on complete")]
    public readonly InteractionCollection? InteractOnComplete { get; init; }
    
    public readonly string? OnReady { get; init; }

    public readonly HarvestProperties? WaitForInteractionProperties;

    public ProcessingItemComponent(
        ImmutableArray<ItemStack> itemsToSpawn,
        int startTimeInSlots,
        int duration,
        HarvestProperties? waitForInteractionProperties,
        AssetRef<PrefabAsset> replaceWhenDone,
        Vector2 dropDirection,
        ExperienceInfo experience,
        InteractionCollection? interactOnComplete) : this(startTimeInSlots, duration)
    {
        ItemsToSpawn = itemsToSpawn;
        Duration = duration;
        WaitForInteractionProperties = waitForInteractionProperties;
        ReplaceWhenDone = replaceWhenDone;
        DropDirection = dropDirection;
        StartTime = startTimeInSlots;
        Experience = experience;
        InteractOnComplete = interactOnComplete;
    }


    /// <summary>
    /// Gives the slots left until done. For example, a start of 10 and a duration of 6 at slot 13
    /// gives 10 + 6 - 13 = 3. The value turns negative once the current slot passes the end.
    /// </summary>
    public int CalculateRemainingTime(int currentTimeInSlots) => StartTime + Duration - currentTimeInSlots;
}
