/*
 * Component with two optional floats, each held to the 0 to 1 range by a Slider attribute; null
 * means no value was given.
 */
using Bang.Components;
using Murder.Components.Graphics;
using Murder.Attributes;

namespace Road.Components.Graphics;

public readonly struct AdaptivePaletteAreaComponent(float? color, float? rain) : IComponent
{
    [Slider(0, 1)]
    public readonly float? Color = color;

    [Slider(0, 1)]
    public readonly float? Rain = rain;
}
