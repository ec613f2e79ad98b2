/*
 * Lists the crafting recipe asset ids allowed for planting here. The list starts empty when built
 * with new().
 */
using Bang.Components;
using System.Collections.Immutable;
using Murder.Utilities.Attributes;
using Murder.Utilities;
using Murder.Attributes;
using System;
using Murder.Assets;
using Road.Assets.Inventory;

namespace Road.Components;

public readonly struct OnlyAllowPlantingComponent : IComponent
{
    [GameAssetId<CraftingRecipeAsset>]
    public readonly ImmutableArray<Guid> Allowed = ImmutableArray<Guid>.Empty;

    public OnlyAllowPlantingComponent()
    {
    }
}
