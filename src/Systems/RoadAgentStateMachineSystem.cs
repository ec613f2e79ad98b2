/*
 * Updates agent state machines, except frozen agents. While a FreezeWorld entity exists, agents
 * marked PauseEnemyOnCutscene are held.
 */
using Bang.Entities;
using Bang;
using Bang.Contexts;
using Murder.Core;
using Murder.Systems;
using Road.Components;
using Road.Services;
using Road.StateMachines;
using Bang.Systems;

namespace Road.Systems
{
    /// <summary>
    /// Custom agent state machine to handle pausing the enemy while ingame
    /// cutscenes are occuring.
    /// </summary>
    [Filter(typeof(Murder.Components.AgentComponent))]
    [Filter(ContextAccessorFilter.NoneOf, typeof(FreezeAgentComponent))]

    public class RoadAgentStateMachineSystem : StateMachineSystem
    {
        public override void Update(Context context)
        {
            var world = context.World;
            // Computed once per frame rather than once per entity.
            bool isSceneFreezed = world.TryGetUniqueEntityFreezeWorld() is not null;   

            foreach (var e in context.Entities)
            {
                // Only agents marked PauseEnemyOnCutscene wait out the freeze. Other agents keep
                // updating.
                if (isSceneFreezed && e.HasPauseEnemyOnCutscene())
                {
                    continue;
                }
                
                base.Update(e);
            }
        }
    }
}
