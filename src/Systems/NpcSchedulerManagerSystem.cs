/*
 * Sets up the NPC routine entities once per world at startup: a manager with its schedule state
 * machine and time-slot tracker, then one routine tracker per NPC profile in the road library.
 */
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder.Components;
using Murder.Core.Dialogs;
using Murder.Save;
using Murder.Utilities;
using Road.Components;
using Road.Services;
using Road.StateMachines;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.Systems
{
    [Filter(typeof(RoutineManagerComponent))]
    public class NpcSchedulerManagerSystem : IStartupSystem
    {
        public void Start(Context context)
        {
            // If a RoutineManager entity is already present, setup is skipped so that no duplicate
            // trackers are made.
            if (context.HasAnyEntity)
            {
                return;
            }
            context.World.AddEntity(new RoutineManagerComponent(), new StateMachineComponent<NpcRoutineScheduleManagerStateMachine>(), new TimeSlotChangeTrackerComponent());
            var roadLibrary = LibraryServices.GetRoadLibrary();
            foreach (var npcId in roadLibrary.NpcProfiles.Keys)
            {
                // Each tracker runs its own state machine for one NPC id, taken from the library's
                // profile keys.
                context.World.AddEntity(new ActiveRoutineTrackerComponent(npcId), new StateMachineComponent<NpcRoutineTrackerStateMachine>());
            }
        }
    }
}
