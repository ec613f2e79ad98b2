/*
 * Holds editor-set settings for a glitch drawn over a shape. The shape style is limited by its
 * tooltip to points or open lines, and the orientation applies only to open lines. A min/max range
 * pair is eased with EaseKind, and the glitch amounts are kept between 0 and 1 by sliders.
 */
using Bang.Components;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Utilities;

namespace Road.Components;

public readonly struct GlitchShapeComponent : IComponent
{
    [Tooltip("Only valid if shape is ShapeStyle.OpenLines")]
    public readonly Orientation Orientation = Orientation.Horizontal;

    [Tooltip("Only ShapeStyle.Points or ShapeStyle.OpenLines are supported")]
    public readonly ShapeStyle ShapeStyle = ShapeStyle.Points;

    public readonly float MinRange = 0;
    public readonly float MaxRange = 100;
    public readonly EaseKind EaseKind = EaseKind.CubeOut;

    [Slider(0, 1)]
    public readonly float MinGlitch = 0;

    [Slider(0, 1)]
    public readonly float MaxGlitch = 0.8f;

    public GlitchShapeComponent()
    {
    }
}
