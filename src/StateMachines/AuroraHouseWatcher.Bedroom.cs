/*
 * Reads the save's schedule for the current day kind and time slot and reports whether Aurora has
 * any routine there that can run now and has a part set in the bedroom world; the first such part
 * ends the search.
 */
using Road.Assets;
using Road.Core;
using Road.Services;

namespace Road.StateMachines;

public partial class AuroraHouseWatcher
{
    /// <summary>
    /// Whether one of Aurora's routines that can play in this time slot takes place in the bedroom
    /// world.
    /// </summary>
    private bool IsUsingBedroom()
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        if (!save.SchedulePerDayOfWeek.TryGetValue(save.Time.DayOfWeekKind, out var day) ||
            !day.TryGetValue(save.Time.Slot, out var perNpc) ||
            !perNpc.TryGetValue(NpcId.Aurora, out var routines))
        {
            return false;
        }

        foreach (string id in routines)
        {
            // Routines with no schedule in the save, or whose requirements fail, are skipped, so
            // only routines that can actually play count.
            if (save.GetRoutineAt(id) is not { } schedule || !RoutineServices.HasRequirements(World, save, schedule, id))
            {
                continue;
            }

            foreach (RoutineInformationOnTime part in schedule.Info.Routines)
            {
                if (part.CutsceneEntity.World == Bedroom)
                {
                    return true;
                }
            }
        }

        return false;
    }
}
