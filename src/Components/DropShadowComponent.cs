using System.Numerics;
using Bang.Components;
using Murder.Attributes;
using Murder.Core.Geometry;

namespace Road.Components;

public readonly struct DropShadowComponent : IComponent
{
    /// <summary>
    /// Slider range 0.1 to 5; defaults to 1.
    /// </summary>
    [Slider(0.1f, 5f)]
    public float ShadowSize { get; init; } = 1f;

    /// <summary>
    /// Slider range 0 to 5; defaults to 0.
    /// </summary>
    [Slider(0f, 5f)]
    public float ShadowMinSize { get; init; } = 0f;

    /// <summary>
    /// Index of the color in the palette used for the drop shadow.
    /// </summary>
    public int Color { get; init; } = 1;

    public Point Offset { get; init; } = Point.Zero;

    public DropShadowComponent()
    {
    }

    public DropShadowComponent(Point offset)
    {
        Offset = offset;
    }
}
