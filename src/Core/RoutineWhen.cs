using Bang;
using System;

namespace Road.Core;

/// <summary>
/// Days of the week and time slots in which a routine may run. The defaults, no day and Invalid,
/// match no time until they are set.
/// </summary>
public readonly struct RoutineWhen
{
    [Murder.Attributes.Tooltip("Days of the week that this routine is eligible")]
    public DaysOfWeek DayOfWeek { get; init; } = default;

    [Murder.Attributes.Tooltip("Time slot that this applies")]
    public TimeSlotFlags Slot {  get; init; } = TimeSlotFlags.Invalid;

    public RoutineWhen() {}
}
