/*
 * Runs the remaining state machines: entities that are neither routine-tracked nor agents, and not
 * paused.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Murder.Components;
using Murder.Systems;
using Road.Components;
using Road.StateMachines;
using Bang.Systems;

namespace Road.Systems
{
    /// <summary>
    /// StateMachine system tweaked for Road's design;
    /// </summary>
    [Filter(ContextAccessorFilter.NoneOf, typeof(RoutineManagerComponent), typeof(ActiveRoutineTrackerComponent), typeof(AgentComponent), typeof(PauseStateMachineUpdateComponent))]

    public class RoadStateMachineSystem : StateMachineSystem
    {
        protected override bool ShouldUpdate(Entity e)
        {
            // Excludes paused entities, matching the NoneOf filter.
            return !e.HasPauseStateMachineUpdate();
        }
    }
}
