/*
 * Defines a runtime-only component that carries a FloorKind, and FootprintStyle, which holds the
 * editable colour, spacing, lifetime, fade and offset settings for footprints.
 */
using Murder.Diagnostics;
using Bang.Components;
using Murder.Attributes;
using Murder.Core.Graphics;
using Murder.Utilities.Attributes;
using Road.Core;

namespace Road.Components.Effects;

[RuntimeOnly]
public readonly struct FootprintsComponent : IComponent
{
    public readonly FloorKind FloorKind;

    public FootprintsComponent(FloorKind floorKind)
    {
        FloorKind = floorKind;
    }
}

public readonly struct FootprintStyle
{
    /// <summary>
    /// Color has no initializer, so it keeps its default value unless it is set from data.
    /// </summary>
    [PaletteColor]
    public readonly Color Color;

    [Tooltip("Maximum distance between steps")]
    public readonly float Interval = 14;

    /// <summary>
    /// MinDuration and MaxDuration default to 100 and 120, which gives each footprint a duration
    /// range.
    /// </summary>
    [Tooltip("Minimum duration of the footprint")]
    public readonly float MinDuration = 100;

    [Tooltip("Maximum duration of the footprint")]
    public readonly float MaxDuration = 120;

    /// <summary>
    /// FadeAlpha and FadeScale are independent flags, and by default only the scale fades.
    /// </summary>
    [Tooltip("Should we slowly fade the alpha of the footprint? Selecting both alpha and scale can cause visual glitches on long fades")]
    public readonly bool FadeAlpha = false;

    [Tooltip("Should we slowly fade the scale of the footprint? Selecting both alpha and scale can cause visual glitches on long fades")]
    public readonly bool FadeScale = true;

    /// <summary>
    /// Zero by default, so footprints are not shifted vertically unless this is configured.
    /// </summary>
    public readonly float YOffset = 0;

    public FootprintStyle() { }
}
