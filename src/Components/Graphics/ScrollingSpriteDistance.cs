using Bang.Components;
using Murder.Utilities.Attributes;
using System.Numerics;

namespace Road.Components.Graphics;
/// <summary>
/// Runtime-only offset tracked while scrolling walls for depth.
/// </summary>
[RuntimeOnly]
public readonly struct ScrollingSpriteDistance : IComponent
{
    public readonly Vector2 Distance;
    
    /// <summary>
    /// Scrolling of walls components for depth perception.
    /// </summary>
    public ScrollingSpriteDistance(Vector2 distance)
    {
        Distance = distance;
    }
}
