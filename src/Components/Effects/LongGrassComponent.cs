/*
 * Describes a long grass patch: its size, a background rectangle size, and the sprite asset lists
 * for its middle and its left, right and bottom edges.
 */
using Bang.Components;
using Murder.Assets.Graphics;
using Murder.Attributes;
using System.Collections.Immutable;

namespace Road.Components.Effects;

public readonly struct LongGrassComponent : IComponent
{
    /// <summary>
    /// Both size values default to zero.
    /// </summary>
    public readonly float SizeX = 0;
    public readonly float SizeY = 0;

    public readonly float BackgroundRectSize = 1f;

    /// <summary>
    /// Each sprite list holds sprite asset ids and starts empty, so a list stays empty until it is
    /// filled in the editor or in data.
    /// </summary>
    [GameAssetId<SpriteAsset>]
    public readonly ImmutableArray<Guid> MiddleSprites = ImmutableArray<Guid>.Empty; 

    [GameAssetId<SpriteAsset>]
    public readonly ImmutableArray<Guid> EdgeSpriteRight = ImmutableArray<Guid>.Empty;

    [GameAssetId<SpriteAsset>]
    public readonly ImmutableArray<Guid> EdgeSpriteLeft = ImmutableArray<Guid>.Empty;

    [GameAssetId<SpriteAsset>]
    public readonly ImmutableArray<Guid> EdgeBottomSprite = ImmutableArray<Guid>.Empty;

    public LongGrassComponent()
    {
    }
}
