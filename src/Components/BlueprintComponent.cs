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
    /// Offset of the preview from the placement spot, in cells when placing on the grid.
    /// </summary>
    public readonly System.Numerics.Vector2 Origin = System.Numerics.Vector2.Zero;

    /// <summary>
    /// What gets built: the <see cref="BuildingAsset"/>.
    /// </summary>
    public AssetRef<PrefabAsset> ResultBlueprint => BuildingAsset;

    /// <summary>
    /// The wipAsset parameter becomes BuildingAsset.
    /// </summary>
    public BlueprintComponent(AssetRef<PrefabAsset> wipAsset, AssetRef<CraftingRecipeAsset> recipe)
    {
        BuildingAsset = wipAsset;
        Recipe = recipe;
    }
}
