namespace Road.Core;

/// <summary>
/// Flags on bits 0, 4, 8 and 12, so one schedule can carry several.
/// </summary>
[Flags]
public enum RoutineScheduleFlags
{
    None = 0,
    Quest = 1 << 0,
    Job = 1 << 4,
    SpecialEvent = 1 << 8,

    /// <summary>
    /// This schedule will play if no valid (and with the same priority)
    /// schedule has been played.
    /// </summary>
    Fallback = 1 << 12,
}
