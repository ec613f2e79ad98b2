/*
 * Decides whether a scheduled routine may run. The save data must first allow the schedule id, and
 * then every requirement condition must hold for the world.
 */
using Bang;
using System.Collections.Immutable;
using Road.Assets;
using Road.Core;
using Bang.Entities;
using Murder;
using Murder.Core;

namespace Road.Services;

public static class RoutineServices
{
    /// <summary>
    /// The save check runs first and returns false without evaluating any condition. When
    /// Requirements.Conditions does not match the array pattern, requirementsMet stays true.
    /// </summary>
    public static bool HasRequirements(World world, RoadSaveData save, RoutineSchedule schedule, string scheduleId)
    {
        bool requirementsMet = true;

        if (!save.CanPlayRoutineAt(scheduleId))
        {
            return false;
        }

        if (schedule.Requirements.Conditions is ImmutableArray<ICondition> conditions)
        {
            requirementsMet = HasConditions(world, conditions);
        }

        return requirementsMet;
    }

    /// <summary>
    /// Stops at the first condition that fails; an empty array yields true.
    /// </summary>
    public static bool HasConditions(World world, ImmutableArray<ICondition> conditions)
    {
        foreach (var condition in conditions)
        {
            if (!condition.IsSatisfiedBy(world))
            {
                return false;
            }
        }

        return true;
    }
}
