using Bang.Entities;
using Road.Assets;
using Road.Core;
using Road.Services;

namespace Road.StateMachines;

public partial class NpcRoutineTrackerStateMachine
{
    /// <summary>
    /// The queued routine may start when its requirements hold and the NPC is not busy (e.g. in a
    /// conversation or a cutscene); otherwise the current routine keeps going.
    /// </summary>
    private bool CanRunNextRoutine(RoutineSchedule schedule, int seconds, NpcId id)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        if (_nextRoutineIndex is not null && !RoutineServices.HasRequirements(World, save, schedule, _nextRoutineIndex))
        {
            return false;
        }

        if (schedule.Info.Routines.Length > 0 && seconds < schedule.Info.Routines[0].OnSeconds)
        {
            return false;
        }

        return NpcServices.FindEntityWithNpcId(World, id) is not Entity npc || !npc.HasBusy();
    }
}
