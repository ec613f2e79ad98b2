namespace Road.Assets.Inventory;

/// <summary>
/// Always is 0, so a recipe with no setting is always listed.
/// </summary>
public enum ShowRecipeWhen
{
    /// <summary>
    /// Always appear in the list <see cref="RecipeAsset.Always"/>
    /// </summary>
    Always,

    /// <summary>
    /// Show after the player has learned this recipe in <see cref="Road.Core.Blackboards.PlayerInventory.Learned"/>
    /// </summary>
    AfterLearning,

    /// <summary>
    /// Show when the item requirement has been seen <see cref="Core.Blackboards.PlayerItems.Seen"/> in the inventory
    /// </summary>
    HasItemRequirements,

    /// <summary>
    /// Show if it has at least one item in the <see cref="RecipeAsset.ItemRequirements"/>
    /// </summary>
    HasAtLeastOneRequirement,

    /// <summary>
    /// The default of <see cref="CraftingRecipeAsset.ShowRecipeWhen"/>.
    /// </summary>
    WorkbenchCraftsAndRequirements,
}
