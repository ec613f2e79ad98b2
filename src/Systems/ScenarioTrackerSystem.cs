/*
 * Pushes the scenario of the ScenarioKind entity onto the save when the world starts, and pops it
 * when the world exits. Worlds without such an entity leave the stack untouched.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Murder;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using System.Collections.Immutable;
using Murder.Save;
using Road.Components;
using Road.Services;
using Bang.Systems;

namespace Road.Systems
{
    [Filter(typeof(ScenarioKindComponent))]
    class ScenarioTrackerSystem : IStartupSystem, IExitSystem
    {
        public void Start(Context context)
        {
            if (!context.HasAnyEntity)
            {
                return;
            }

            // Only context.Entity's scenario is pushed.
            SaveServices.PushScenario(context.Entity.GetScenarioKind().Scenario);
        }

        public void Exit(Context context)
        {
            if (!context.HasAnyEntity)
            {
                return;
            }

            // Pops the same scenario that Start pushed, so each push has a matching pop.
            SaveServices.PopScenario(context.Entity.GetScenarioKind().Scenario);
        }
    }
}
