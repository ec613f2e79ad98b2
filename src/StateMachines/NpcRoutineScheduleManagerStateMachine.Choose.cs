using System.Collections.Immutable;
using Bang.StateMachines;
using Road.Assets;
using Road.Core;
using Road.Services;

namespace Road.StateMachines;

public partial class NpcRoutineScheduleManagerStateMachine
{
    /// <summary>
    /// Recalculates every NPC's routine and marks the NPCs whose routine differs from before.
    /// </summary>
    private void RecalculateEligibleRoutines()
    {
        _cachePreviousNpcToRoutines.Clear();
        foreach (var (id, routine) in _npcToRoutines)
        {
            _cachePreviousNpcToRoutines[id] = routine;
        }

        CalculateEligibleRoutines();

        _npcToModifiedRoutines.Clear();
        foreach (var (id, routine) in _npcToRoutines)
        {
            if (!_cachePreviousNpcToRoutines.TryGetValue(id, out string? previous) || previous != routine)
            {
                _npcToModifiedRoutines.Add(id);
            }
        }

        foreach (var (id, _) in _cachePreviousNpcToRoutines)
        {
            if (!_npcToRoutines.ContainsKey(id))
            {
                _npcToModifiedRoutines.Add(id);
            }
        }
    }

    /// <summary>
    /// Picks the routine with the highest priority whose requirements hold now, or an empty id when
    /// none does. A pick that needs other NPCs is queued for the required-NPC check; when
    /// validating in place, only routines that need no other NPC are picked.
    /// </summary>
    private string ChooseBestRoutine(ImmutableArray<string> routines, bool skipValidation = true)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();

        string best = string.Empty;
        RoutineSchedule? bestSchedule = null;
        foreach (string routine in routines)
        {
            if (save.GetRoutineAt(routine) is not { } schedule ||
                !RoutineServices.HasRequirements(World, save, schedule, routine))
            {
                continue;
            }

            if (!skipValidation && !schedule.Requirements.NpcsRequired.IsDefaultOrEmpty)
            {
                continue;
            }

            if (bestSchedule is null || schedule.Priority.Int > bestSchedule.Value.Priority.Int)
            {
                best = routine;
                bestSchedule = schedule;
            }
        }

        if (bestSchedule is { } chosen && !chosen.Requirements.NpcsRequired.IsDefaultOrEmpty)
        {
            _routinesThatMustBeChecked.Add(best);
        }

        return best;
    }

    /// <summary>
    /// The player has no tracker, so the part of the routine for the current time starts here.
    /// </summary>
    private void PlayRoutineForPlayer(RoutineSchedule schedule)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        if (schedule.Info.GetRoutineAt(save.Time.ToSeconds())?.Routine is not IStateMachineComponent routine)
        {
            return;
        }

        World.AddEntity(routine);
    }
}
