/*
 * Holds a flicker's start time and the time of its next flicker, both zero by default.
 */
using Bang.Components;

namespace Road.Components.Effects;
public readonly struct FlickerTimerComponent : IComponent
{
    public readonly float Start = 0;
    public readonly float NextFlicker = 0;

    public FlickerTimerComponent(float start, float next)
    {
        Start = start;
        NextFlicker = next;
    }
}
