/*
 * Describes map places and calendar conditions. MapInfo is plain data for one place: the world it
 * belongs to, the criteria to meet before it is known, its icon, its description and whether it
 * appears in the UI. When pairs a set of flags with the optional values each flag needs, and
 * InRange tests a DayTime against every flag that is set.
 */
using Murder.Components;
using Murder.Core;
using Murder.Core.Dialogs;
using Murder.Services;
using Murder.Utilities;
using System;
using System.Collections.Immutable;
using System.Linq;
using Murder.Diagnostics;
using System.Text.Json;
using Murder.Assets;
using Murder.Attributes;
using Bang.Contexts;

namespace Road.Core;

public readonly struct MapInfo
{
    /// <summary>
    /// Declared so the field initializers run with new MapInfo(); default(MapInfo) skips them,
    /// leaving Icon and Description at zero values and ShowInTheUi false.
    /// </summary>
    public MapInfo() { }

    [GameAssetId<WorldAsset>]
    [Tooltip("World asset that corresponds to this waypoint")]
    public readonly Guid WorldGuid;

    [Default("Only show up when...")]
    [Tooltip("Requirements that must be met until this place is known")]
    public readonly ImmutableArray<CriterionNode>? Requirements;

    [Tooltip("Icon for this world in the map")]
    public readonly Portrait Icon = new();

    [Tooltip("Map place description")]
    public readonly SituationComponent Description = new();

    public readonly bool ShowInTheUi = true;
}

public readonly struct When
{
    /// <summary>
    /// Shared instance whose Flags equal WhenFlags.Always, so InRange returns true for it at once.
    /// </summary>
    public static When Always = new() { Flags = WhenFlags.Always };
    public WhenFlags Flags { get; init; }
    public TimeComparisson TimeComparisson { get; init; }

    public IntRange? SpecificDayRange { get; init; }
    public int? SpecificDay { get; init; }
    public MonthsOfYear? Month { get; init; }
    public DaysOfWeek? DayOfWeek { get; init; }
    public FloatRange? TimeRange { get; init; }
    public int? TimeSlot { get; init; }

    /// <summary>
    /// Returns true only if the time passes every condition whose flag is set, checking day, month,
    /// weekday, time range and slot in that order and returning false at the first failure. A set
    /// flag whose matching value is null logs a warning and fails the whole check instead of being
    /// skipped.
    /// </summary>
    public bool InRange(DayTime time)
    {
        // Compared with == rather than HasFlag, so this shortcut applies only when Flags is
        // exactly Always; combined flags still go through the checks below.
        if (Flags == WhenFlags.Always)
        {
            return true;
        }

        if (Flags.HasFlag(WhenFlags.SpecificDay))
        {
            // Before and After compare against the single SpecificDay and exclude it: with
            // SpecificDay 10, Before accepts days up to 9 and After accepts days from 11. Any
            // other comparison uses SpecificDayRange instead.
            if (TimeComparisson == TimeComparisson.Before)
            {
                if (SpecificDay is int min)
                {
                    if (time.Day >= min)
                    {
                        return false;
                    }
                }
                else
                {
                    GameLogger.Warning("When struct with 'SpecificDay' flag does not have a range to compare to!");
                    return false;
                }
            }
            else if (TimeComparisson == TimeComparisson.After)
            {
                if (SpecificDay is int max)
                {
                    if (time.Day <= max)
                    {
                        return false;
                    }
                }
                else
                {
                    GameLogger.Warning("When struct with 'SpecificDay' flag does not have a range to compare to!");
                    return false;
                }
            }
            else
            {
                if (SpecificDayRange is IntRange dayRange)
                {
                    if (!dayRange.Contains(time.Day))
                    {
                        return false;
                    }
                }
                else
                {
                    GameLogger.Warning("When struct with 'SpecificDay' flag does not have a range to compare to!");
                    return false;
                }
            }
        }
        
        if (Flags.HasFlag(WhenFlags.Month))
        {
            if (Month is MonthsOfYear month)
            {
                // MonthsOfYear is read as a bitmask whose bit index is the month's numeric value,
                // so a month value of 3 tests bit 8; the weekday check below uses the same scheme.
                if (!month.HasFlag((MonthsOfYear)(1 << (int)time.Month)))
                {
                    return false;
                }
            } 
            else
            {
                GameLogger.Warning("When struct with 'Month' flag does not have a range to compare to!");
                return false;
            }
        }

        if (Flags.HasFlag(WhenFlags.DayOfTheWeek))
        {
            if (DayOfWeek is DaysOfWeek dayOfWeek)
            {
                if (!dayOfWeek.HasFlag((DaysOfWeek)(1 << (int)time.DayOfWeek)))
                {
                    return false;
                }
            }
            else
            {
                GameLogger.Warning("When struct with 'DayOfTheWeek' flag does not have a range to compare to!");
                return false;
            }
        }
        
        if (Flags.HasFlag(WhenFlags.TimeRange))
        {
            if (TimeRange is FloatRange timeRange)
            {
                if (!timeRange.Contains(time.TimeRatio))
                {
                    return false;
                }
            }
            else
            {
                GameLogger.Warning("When struct with 'TimeRange' flag does not have a range to compare to!");
                return false;
            }
        }

        if (Flags.HasFlag(WhenFlags.TimeSlot))
        {
            // TimeSlot is read as a bitmask of slots: for slot 2 the value is 4, so a TimeSlot of
            // 6 (slots 1 and 2) passes and a TimeSlot of 1 fails.
            var value = (1 << ((int)time.Slot));
            if (TimeSlot is int timeSlot)
            {
                if ((timeSlot & value) == 0)
                {
                    return false;
                }
            }
            else
            {
                GameLogger.Warning("When struct with 'TimeSlot' flag does not have a range to compare to!");
                return false;
            }
        }

        return true;
    }
}
