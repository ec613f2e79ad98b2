/*
 * Unique, runtime-only record of whether the pause menu is opening or closing, together with a
 * time value passed in with that state.
 */
using Bang.Components;
using Murder.Utilities.Attributes;

namespace Road.Components;

[Unique]
[RuntimeOnly]
public readonly struct PauseMenuInfoComponent : IComponent
{
    public enum Style
    {
        Open,
        Close
    }

    public readonly Style Current;

    public readonly float Time;

    public PauseMenuInfoComponent(float time, Style current)
    {
        Time = time;
        Current = current;
    }
}
