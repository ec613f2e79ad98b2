/*
 * Waits until every dangerous enemy that overlapped this entity's collider at the start can no
 * longer be found in the world. It then runs each entry of Actions, passing this entity as both
 * sides of the interaction.
 */
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Road.Components;
using Road.Components.Interactions;
using Murder.Core.Dialogs;
using Road.Messages;
using Murder.Services;

namespace Road.StateMachines;

[Requires(typeof(ColliderComponent))]
public class WaitUntilKillEnemiesStateMachine : CutsceneStateMachine
{
    private List<int>? _enemiesCache = null;
    public readonly ImmutableArray<IInteractiveComponent> Actions = ImmutableArray<IInteractiveComponent>.Empty;

    public WaitUntilKillEnemiesStateMachine()
    {
        State(WaitUntilClear);
    }
    
    public IEnumerator<Wait> WaitUntilClear()
    {
        // The enemy list is taken only once, so enemies that enter the collider later are not
        // waited for.
        InitializeCache();
        while (true)
        {
            bool needsMoreCheck = false;
            // Missing ids are dropped, and the scan stops at the first id still present. For
            // example, with [4, 7, 9] where 4 is gone, 4 is removed and the scan stops at 7. An
            // empty list ends the loop at once.
            for (int i = 0; i < _enemiesCache.Count; i++)
            {
                int enemyCacheId = _enemiesCache[i];
                var enemyFound = World.TryGetEntity(enemyCacheId);
                
                // Still waiting for someone in the list
                if (enemyFound is not null)
                {
                    needsMoreCheck = true;
                    break;
                }
                
                // Didn't find the enemy, remove from the list
                _enemiesCache.RemoveAt(i);
                // Steps back so that the element shifted into index i is checked next.
                i--;
            }

            if (!needsMoreCheck)
                break;

            // Checks twice per second rather than every frame.
            yield return Wait.ForSeconds(0.5f);
        }
        Trigger();

        yield return Wait.Stop;
    }

    public void Trigger()
    {
        foreach (IInteractiveComponent action in Actions)
        {
            action.Interact(World, Entity, Entity);
        }
    }
    
    /// <summary>
    /// The attribute lets the compiler treat _enemiesCache as non-null after this call.
    /// </summary>
    [MemberNotNull(nameof(_enemiesCache))]
    private void InitializeCache()
    {
        // Get a cache of all the enemies on a collision
        _enemiesCache = new();
        var collider =  Entity.GetCollisionCache();
        foreach (var idCollided in collider.CollidingWith)
        {
            Entity? collided = World.TryGetEntity(idCollided);
            
            // Enemies without an IsEnemy component, and those whose threat is Cute or Harmless, do
            // not have to be killed.
            if (collided is null || collided.TryGetIsEnemy() is not {Threat: not ThreatKind.Cute and not ThreatKind.Harmless})
                continue;
            
            _enemiesCache.Add(collided.EntityId);
        }
    }
}
