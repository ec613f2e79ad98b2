/*
 * Collects the sprite and portrait assets for a computer-style UI. Each Guid field is tagged as a
 * SpriteAsset id, and each Portrait field starts as a new empty portrait. BarducSkin nests one
 * more portrait for a background.
 */
using Bang.Contexts;
using Murder.Attributes;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Murder.Assets.Graphics;

namespace Road.Core.Ui;

public readonly struct ComputerUiSkin
{
    /// <summary>
    /// Declared so the Portrait and BarducSkin initializers run; default(ComputerUiSkin) skips them
    /// and leaves every Guid as Guid.Empty.
    /// </summary>
    public ComputerUiSkin() { }

    [GameAssetId<SpriteAsset>]
    public readonly Guid CoinSelector;

    [GameAssetId<SpriteAsset>]
    public readonly Guid Star;

    [GameAssetId<SpriteAsset>]
    public readonly Guid Moth;

    public readonly Portrait MontgomeryTechLogo = new();
    public readonly Portrait MoneyBoxes = new();
    public readonly Portrait MothHBaloon = new();

    [GameAssetId<SpriteAsset>]
    public readonly Guid PaperDivider;

    [GameAssetId<SpriteAsset>]
    public readonly Guid PayCard;

    [GameAssetId<SpriteAsset>]
    public readonly Guid PayCardSplash;

    [GameAssetId<SpriteAsset>]
    public readonly Guid PayCardCongrats;

    public readonly Portrait PayCardCongratsPop = new();

    [GameAssetId<SpriteAsset>]
    public readonly Guid PayCardSelector;

    [GameAssetId<SpriteAsset>]
    public readonly Guid Baloon;

    [GameAssetId<SpriteAsset>]
    public readonly Guid InstallBanner;

    [GameAssetId<SpriteAsset>]
    public readonly Guid ProgressBar;

    [GameAssetId<SpriteAsset>]
    public readonly Guid ProgressBlock;

    [GameAssetId<SpriteAsset>]
    public readonly Guid NotificationIcon;

    [GameAssetId<SpriteAsset>]
    public readonly Guid NotificationIconWithNumber;

    [GameAssetId<SpriteAsset>]
    public readonly Guid FionaXRay;

    [GameAssetId<SpriteAsset>]
    public readonly Guid Lock;

    [GameAssetId<SpriteAsset>]
    public readonly Guid Chakra;

    [GameAssetId<SpriteAsset>]
    public readonly Guid SlantedHeader;

    [GameAssetId<SpriteAsset>]
    public readonly Guid gem;

    public readonly BarducSkin BarducSkin = new();
}

/// <summary>
/// The empty primary constructor means new BarducSkin() runs the Bg initializer.
/// </summary>
public readonly struct BarducSkin()
{
    public readonly Portrait Bg = new();
}
