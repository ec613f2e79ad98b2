using Bang.Components;

namespace Road.Components;

/// <summary>
/// The index of the routine being played, recorded in the save once played.
/// </summary>
public readonly struct RoutinePlayingIdComponent : IComponent
{
    public readonly string? Index = null;

    public RoutinePlayingIdComponent() { }

    public RoutinePlayingIdComponent(string index)
    {
        Index = index;
    }
}
