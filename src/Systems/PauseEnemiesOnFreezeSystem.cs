/*
 * Pauses every agent marked to pause on cutscenes when an entity gains the freeze-world component,
 * and unpauses them when it loses it. The context id for those agents is created on the first add
 * and cached for both handlers.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Services;
using Road.Components;
using System.Collections.Immutable;

namespace Road.Systems;

[Filter(typeof(FreezeWorldComponent))]
[Watch(typeof(FreezeWorldComponent))]
public class PauseEnemiesOnFreezeSystem : IReactiveSystem
{
    private int _enemiesContextId = 0;

    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        // Zero means the context has not been created yet.
        if (_enemiesContextId == 0)
        {
            _enemiesContextId = world.GetOrCreateContextIdFrom(ContextAccessorFilter.AllOf, typeof(AgentComponent), typeof(PauseEnemyOnCutsceneComponent));
        }
        
        var enemies = world.GetEntitiesFrom(_enemiesContextId);
        foreach (var enemyEntity in enemies)
        {
            enemyEntity.PauseAgent();
        }
    }

    public void OnModified(World world, ImmutableArray<Entity> entities)
    {
    }

    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {
        // If nothing was ever frozen, no context exists and there is nothing to unpause.
        if (_enemiesContextId == 0)
            return;    
        
        var enemies = world.GetEntitiesFrom(_enemiesContextId);
        foreach (var enemyEntity in enemies)
        {
            enemyEntity.UnpauseAgent();
        }
    }
}
