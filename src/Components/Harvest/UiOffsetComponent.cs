/*
 * Holds a UI position offset and an optional custom bar length.
 */
using Bang.Components;
using Murder.Attributes;
using System.Numerics;

namespace Road.Components.Harvest;

public readonly struct UiOffsetComponent : IComponent
{
    public readonly Vector2 Position = Vector2.Zero;

    [Tooltip("Custom length of bar, if applicable (e.g. harvest bar).")]
    public readonly int? Length = null;

    public UiOffsetComponent()
    {        
    }

    /// <summary>
    /// Builds the offset from separate x and y values, and Length stays null.
    /// </summary>
    public UiOffsetComponent(float x, float y)
    {
        Position = new Vector2(x, y);
    }
}
