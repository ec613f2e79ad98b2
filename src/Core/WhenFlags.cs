namespace Road.Core;

[Flags]
public enum WhenFlags
{
    /// <summary>
    /// Always is 0, so HasFlag(Always) is always true; test the other flags instead.
    /// </summary>
    Always = 0x0,

    /// <summary>
    /// Should show in the list if the day of the month/week matches <see cref="RoadSaveData.DayOfMonth"/> or it is repeating.
    /// </summary>
    SpecificDay = 1,
    Month = 2,
    DayOfTheWeek = 4,
    TimeRange = 8,
    TimeSlot = 16,
}
