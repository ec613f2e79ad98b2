/*
 * Describes how an area changes the player: idle and walk animation names, a speed multiplier,
 * optional start and end animations, a drop shadow offset, a facing and a sprite.
 */
using Bang.Components;
using Murder.Utilities;
using System;
using Murder.Attributes;
using Murder.Components;
using Murder.Assets.Graphics;
using Murder.Core.Geometry;

namespace Road.Components;

public readonly struct PlayerModifierAreaComponent : IComponent
{
    public string IdleAnimation { get; init; } = string.Empty;
    public string WalkAnimation { get; init; } = string.Empty;
    public readonly float SpeedMultiplier = 1f;
    public readonly string? StartAnimation = null;
    public readonly string? EndAnimation = null;
    public Point? DropShadowOffset { get; init; } = null;
    public SpriteFacingComponent? Facing { get; init; } = null;
    [GameAssetId<SpriteAsset>] public readonly Guid? Sprite = null;

    public PlayerModifierAreaComponent() { }

    /// <summary>
    /// Sets only the multiplier; field initializers still run, so the other members keep their
    /// initial values.
    /// </summary>
    public PlayerModifierAreaComponent(float multiplier)
    {
        SpeedMultiplier = multiplier;
    }
}
