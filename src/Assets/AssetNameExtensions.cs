using Murder.Assets;
using Murder.Services;
using Road.Assets.Inventory;

namespace Road.Assets;

/// <summary>
/// The names shown to the player: the localized name when the asset has one, else the asset's name.
/// </summary>
public static class AssetNameExtensions
{
    public static string FetchName(this BreakActivityAsset asset) =>
        asset.LocalizedActivityName is LocalizedString name ? LocalizationServices.GetLocalizedString(name) ?? asset.Name : asset.Name;

    /// <summary>
    /// Null when the activity has no description.
    /// </summary>
    public static string? FetchDescription(this BreakActivityAsset asset) =>
        asset.LocalizedDescription.TryGetLocalizedString();

    public static string FetchName(this CraftingRecipeAsset asset) =>
        LocalizationServices.GetLocalizedString(asset.LocalizedRecipeName) ?? asset.Name;
}
