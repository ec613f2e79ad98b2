/*
 * Component with an optional day number and a float time that its Slider attribute keeps in the 0
 * to 1 range.
 */
using Bang.Components;
using Road.Core;
using Murder.Attributes;

namespace Road.Components.Interactions;

public readonly struct InteractOnDayTimeComponent(int? day, float time) : IComponent
{
    [Tooltip("If this is null, this will apply every day.")]
    public readonly int? Day = day;

    [Slider(0, 1)]
    public readonly float Time = time;
}
