/*
 * Describes a crafting recipe by guid with a completion flag, a display name and a required item
 * count, and resolves the full asset on demand.
 */
using Murder;
using Road.Assets.Inventory;
using System;

namespace Road.Services;

public readonly struct RecipeInfo
{
    public readonly Guid Guid = Guid.Empty;
    public readonly bool CanComplete = false;

    /// <summary>
    /// Defaults to 1 unless it is set at init.
    /// </summary>
    public int TotalOfRequiredItems { get; init; } = 1;

    public string Name { get; init; } = string.Empty;

    public RecipeInfo(Guid guid, bool available)
    {
        Guid = guid;
        CanComplete = available;
    }

    public CraftingRecipeAsset Asset()
    {
        // GetAsset is called on each use, not cached.
        return Game.Data.GetAsset<CraftingRecipeAsset>(Guid);
    }
}
