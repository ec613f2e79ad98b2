/*
 * Pairs an optional localized text with an optional sprite asset id for a UI warning. Either value
 * may be null.
 */
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;

namespace Road.Components;
public readonly struct UiWarningDisplay
{
    public readonly LocalizedString? Text;
    [GameAssetId<SpriteAsset>]
    public readonly Guid? Icon;

    public UiWarningDisplay(LocalizedString? text, Guid? icon)
    {
        Text = text;
        Icon = icon;
    }
}
