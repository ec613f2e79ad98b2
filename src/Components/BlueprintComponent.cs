using Bang.Components;
using Murder.Assets;
using Murder.Attributes;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets.Inventory;

namespace Road.Components;

/// <summary>
/// Unique and runtime only, and its entity is left out of saves.
/// </summary>
[DoNotPersistEntityOnSave, RuntimeOnly, Unique]
public readonly struct BlueprintComponent : IComponent
{
    public readonly AssetRef<PrefabAsset> BuildingAsset;
    public readonly AssetRef<CraftingRecipeAsset> Recipe;

    /// <summary>
    /// The wipAsset parameter becomes BuildingAsset.
    /// </summary>
    public BlueprintComponent(AssetRef<PrefabAsset> wipAsset, AssetRef<CraftingRecipeAsset> recipe)
    {
        BuildingAsset = wipAsset;
        Recipe = recipe;
    }
}
