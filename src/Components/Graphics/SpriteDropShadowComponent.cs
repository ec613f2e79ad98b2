/*
 * Names the sprite asset used for a drop shadow and an optional animation within it.
 */
using Bang.Components;
using Murder.Assets.Graphics;
using Murder.Attributes;

namespace Road.Components.Graphics;
public readonly struct SpriteDropShadowComponent : IComponent
{
    [GameAssetId<SpriteAsset>]
    public readonly Guid SpriteAsset;

    [Tooltip("If null, this will try to mirror the parent AgentSprite")]
    public readonly string? Animation = null;

    /// <summary>
    /// Animation stays null here, which is the case the tooltip describes.
    /// </summary>
    public SpriteDropShadowComponent(Guid spriteAsset)
    {
        SpriteAsset = spriteAsset;
    }
}
