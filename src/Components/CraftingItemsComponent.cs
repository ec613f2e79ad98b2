/*
 * Records the items a crafting recipe used and what happens when crafting completes: an optional
 * prefab to swap in and whether the items are returned. A separate runtime-only component stores a
 * single recipe id to ignore on completion.
 */
using Bang.Components;
using Murder.Attributes;
using Murder.Serialization;
using Murder.Utilities.Attributes;
using Road.Assets.Inventory;
using Road.Core.Inventory;
using System.Collections.Immutable;

namespace Road.Components;
public readonly struct CraftingItemsComponent : IComponent
{
    public readonly ImmutableArray<ItemStack> ItemsUsedInRecipe = [];
    public readonly Guid ReplacePrefabOnComplete = Guid.Empty;
    public readonly bool ReturnOnComplete = false;
    public CraftingItemsComponent()
    { }

    public CraftingItemsComponent(ImmutableArray<ItemStack> items, Guid replacePrefabOnComplete, bool returnOnComplete)
    {
        ItemsUsedInRecipe = items;
        ReplacePrefabOnComplete = replacePrefabOnComplete;
        ReturnOnComplete = returnOnComplete;
    }

    /// <summary>
    /// Field initializers still run in this constructor, so ItemsUsedInRecipe stays empty and
    /// ReturnOnComplete stays false.
    /// </summary>
    public CraftingItemsComponent(Guid replacePrefabOnComplete)
    {
        ReplacePrefabOnComplete = replacePrefabOnComplete;
    }
}

[RuntimeOnly]
public readonly struct IgnoreRecipeOnCompleteComponent : IComponent
{
    public readonly Guid Recipe;
    public IgnoreRecipeOnCompleteComponent(Guid recipe) { Recipe = recipe; }
}
