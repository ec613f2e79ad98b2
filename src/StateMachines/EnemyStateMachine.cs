/*
 * Base for enemy state machines. Holds the shared _dead flag, the current target id (-1 until one
 * is chosen) and the sight settings. It also finds the nearest hostile entity for subclasses that
 * poll for targets.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Core.Dialogs;
using Murder.Utilities.Attributes;

using Road.Components.Ai;
using Road.Components;
using Road.Services;
using Road.Core;
using Murder.Services;
using Murder.Utilities;

namespace Road.StateMachines;

public abstract class EnemyStateMachine : StateMachine
{
    protected bool _dead = false;
    protected int _target = -1;

    public readonly float SightDistance = 96;
    public virtual int SightMask => 8256;

    private IEnumerable<Entity>? _cacheEnemies = null;
    
    public int? SearchForTargetNearby(Factions faction)
    {
        // The enemy set is built on the first call and kept, so later calls reuse it even if they
        // pass a different faction.
        _cacheEnemies ??= AiServices.FilterEnemies(World, faction);
        
        if (SightDistance <= 0)
        {
            // Must have unlimited range. Find the nearest one without checking for vision.
            Entity? target = AiServices.TryFindNearest(Entity.GetGlobalPosition(), _cacheEnemies);
            if (target is not null)
                return target.EntityId;
        }
        else if (AiServices.TryFindNearestWithSight(World, Entity.GetGlobalPosition(), SightDistance, _cacheEnemies, SightMask) is Entity target)
        {
            return target.EntityId;
        }

        return null;
    }
}
