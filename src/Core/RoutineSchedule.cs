/*
 * Bundles a routine's debug name and flags, its priority, its properties, its eligibility
 * requirements and its list of timed routines into one immutable schedule.
 */
using Murder.Core.Smart;
using System.Collections.Immutable;
using Murder.Utilities.Attributes;
using Murder.Attributes;

namespace Road.Core;

public readonly struct RoutineSchedule
{
    [Murder.Attributes.Tooltip("Name of the routine, for debug purposes")]
    public readonly string Name = string.Empty;

    [Murder.Attributes.Tooltip("Routine flags, for debug purposes")]
    public readonly RoutineScheduleFlags Flags = RoutineScheduleFlags.None;

    public readonly SmartInt Priority = new();

    public readonly RoutineScheduleProperties Properties = RoutineScheduleProperties.None;

    [Folder]
    public readonly RoutineRequirements Requirements = new();

    [Folder]
    public readonly RoutineInformation Info = new();

    public RoutineSchedule() {}

    /// <summary>
    /// Builds a new default schedule on every access. It has an empty name, no flags or properties,
    /// and an empty list of routines.
    /// </summary>
    public static RoutineSchedule Empty => new();
}
