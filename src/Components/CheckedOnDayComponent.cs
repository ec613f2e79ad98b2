using Bang.Components;
using Murder.Attributes;

namespace Road.Components;

/// <summary>
/// This component is added indicating that the trigger has been checked at this day. This prevents
/// triggering it multiple times.
/// </summary>
[HideInEditor]
public readonly struct CheckedOnDayComponent : IComponent
{
    /// <summary>
    /// Stores the day the trigger last fired; checks made on the same day are skipped.
    /// </summary>
    public readonly int Day = 0;

    public CheckedOnDayComponent() { }

    public CheckedOnDayComponent(int day)
    {
        Day = day;
    }
}
