using Bang.Components;
using Road.Core;
using System.Collections.Immutable;

namespace Road.Components;

/// <summary>
/// When the door of a building is open, as shown on its sign.
/// </summary>
public readonly struct NpcDoorOpenTimesComponent : IComponent
{
    public readonly ImmutableArray<DayOpenInformation> OpenedTimes = ImmutableArray<DayOpenInformation>.Empty;

    /// <summary>
    /// Keeps the door closed whatever the times say.
    /// </summary>
    public readonly bool ForceClose = false;

    /// <summary>
    /// Every day that has an entry in <see cref="OpenedTimes"/>.
    /// </summary>
    public DaysOfWeek OpenedDays
    {
        get
        {
            DaysOfWeek days = 0;
            foreach (DayOpenInformation opened in OpenedTimes)
            {
                days |= opened.Day;
            }

            return days;
        }
    }

    public NpcDoorOpenTimesComponent() { }

    public NpcDoorOpenTimesComponent(ImmutableArray<DayOpenInformation> openedTimes, bool forceClose)
    {
        OpenedTimes = openedTimes;
        ForceClose = forceClose;
    }
}
