using Bang.Components;
using Road.Core;

namespace Road.Components;

/// <summary>
/// The routine a tracker is running and when it was dispatched.
/// </summary>
public readonly struct ActiveRoutineTrackerRoutineIdComponent : IComponent
{
    public readonly string Routine = string.Empty;
    public readonly DayTime? DispatchedAt = null;

    public ActiveRoutineTrackerRoutineIdComponent() { }

    public ActiveRoutineTrackerRoutineIdComponent(string routine, DayTime? dispatchedAt = null)
    {
        Routine = routine;
        DispatchedAt = dispatchedAt;
    }
}
