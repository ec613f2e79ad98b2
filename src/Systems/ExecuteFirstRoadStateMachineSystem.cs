/*
 * Runs state machines only for entities with a routine manager or an active routine tracker. Any
 * entity carrying PauseStateMachineUpdate is skipped.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Murder.Components;
using Murder.Systems;
using Road.Components;
using Bang.Systems;

namespace Road.Systems
{
    /// <summary>
    /// StateMachine system for entities that track routines.
    /// </summary>
    [Filter(ContextAccessorFilter.AnyOf, typeof(RoutineManagerComponent), typeof(ActiveRoutineTrackerComponent))]
    [Filter(ContextAccessorFilter.NoneOf, typeof(PauseStateMachineUpdateComponent))]

    public class ExecuteFirstRoadStateMachineSystem : StateMachineSystem
    {
        protected override bool ShouldUpdate(Entity e)
        {
            // Excludes paused entities, matching the NoneOf filter above.
            return !e.HasPauseStateMachineUpdate();
        }
    }
}
