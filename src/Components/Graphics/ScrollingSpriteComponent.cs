/*
 * Configures a scrolling sprite: target sprite batch, size, speed, flip, optional sort and the
 * portrait to draw.
 */
using Bang.Components;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Utilities.Attributes;
using System.Numerics;
using Murder.Core;

namespace Road.Components.Graphics;

public readonly struct ScrollingSpriteComponent : IComponent
{
    [SpriteBatchReference]
    public readonly int targetSpriteBatch = 0; 
    
    /// <summary>
    /// Size defaults to (0, 3) and speed to (0, 100), so the default speed is along Y only.
    /// </summary>
    public readonly Point Size = new(0, 3);
    public readonly Vector2 Speed = new Vector2(0, 100);
    public readonly ImageFlip Flip = ImageFlip.None;
    /// <summary>
    /// Null leaves the sort unset.
    /// </summary>
    public readonly float? Sort = null;
    public readonly Portrait Sprite = new();

    public ScrollingSpriteComponent()
    {        
    }
}
