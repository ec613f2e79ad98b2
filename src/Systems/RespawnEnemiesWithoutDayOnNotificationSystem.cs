/*
 * On startup, builds the enemy tracker from all entities that have a prefab reference and a
 * faction if no tracker exists; otherwise, it respawns enemies. Each ResetMessage to a tracker
 * entity also runs Respawn. Respawn recreates each dead tracked enemy from its prefab at its
 * stored position and records the new entity id. It then clears the death list, moves the other
 * tracked enemies back to their stored positions, and destroys every entity that carries
 * EnemyDeathInfoComponent.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Microsoft.Xna.Framework.Input;
using Murder;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Road.Messages;
using System.Collections.Immutable;

namespace Road.Systems;

[Messager<ResetMessage>]
[Filter<AllEnemiesRespawnerTrackerComponent>]
public class RespawnEnemiesWithoutDayOnNotificationSystem : IStartupSystem, IMessagerSystem
{
    public void Start(Context context)
    {
        Entity? tracker = context.World.TryGetUniqueEntityAllEnemiesRespawnerTracker();
        if (tracker is null)
        {
            var enemies = context.World.GetEntitiesWith<PrefabRefComponent, FactionComponent>();
            tracker = EnemyRespawnerInitializerSystem.CreateEnemyTracker(context.World, enemies);
        }
        else
        {
            Respawn(context.World, tracker);
        }
    }

    public void OnMessage(World world, Entity entity, IMessage message)
    {
        Respawn(world, entity);
    }

    private void Respawn(World world, Entity trackerEntity)
    {
        var tracker = trackerEntity.TryGetAllEnemiesDeathTracker();
        var respawnManager = trackerEntity.GetAllEnemiesRespawnerTracker();
        // Without a death tracker, or with an empty one, nothing is recreated, and only the resync
        // and cleanup run.
        if (tracker != null && tracker.Value.EnemiesDied.Count > 0)
        {
            // The builder starts as a copy of the tracked enemies, so respawned entries replace
            // their old ones and all others stay.
            var builder = ImmutableDictionary.CreateBuilder<int, RespawnableEnemyIdentifier>();
            builder.AddRange(respawnManager.Enemies);
            foreach (var (id, enemy) in tracker.Value.EnemiesDied)
            {
                // A death whose id was never tracked is logged and skipped.
                if (!respawnManager.Enemies.TryGetValue(id, out var respawnable))
                {
                    GameLogger.Warning($"How did we track an enemy {id} that was not tracked before?");
                    continue;
                }
                
                // A MaxRespawn of zero or less means the enemy stays dead; this code does not
                // change the value.
                if (respawnable.MaxRespawn is <= 0)
                {
                    continue;
                }
                
                // Spawn:
                var e = AssetServices.Create(world, respawnable.Prefab);
                NeverwayEntityExtensions.SetEnemyId(e, id);
                e.SetPosition(respawnable.Position);
                // Respawned enemies have their drop on death removed, so killing them again yields
                // no drop.
                NeverwayEntityExtensions.RemoveDropOnDeath(e);
                // The new EntityId lets the resync and later resets find the respawned entity.
                builder[id] = respawnable with { EntityId = e.EntityId };
            }
            
            // Apply changes:
            respawnManager = new AllEnemiesRespawnerTrackerComponent(builder.ToImmutable());
            NeverwayEntityExtensions.SetAllEnemiesRespawnerTracker(trackerEntity, respawnManager);
            // Dead enemies are cleared, but LastDayTracked is kept.
            NeverwayEntityExtensions.SetAllEnemiesDeathTracker(trackerEntity, ImmutableDictionary<int, EnemyDeathInfoComponent>.Empty, tracker.Value.LastDayTracked);
        }
        
        // Resync:
        foreach (var (id, enemy) in respawnManager.Enemies)
        {
            // tracker still holds the death list read before clearing, so enemies just respawned
            // are skipped here; they were already placed at their stored position.
            if (tracker is not null && tracker.Value.EnemiesDied.ContainsKey(id))
            {
                continue;
            }
            var e = world.TryGetEntity(enemy.EntityId);
            // Tracked enemies whose entity no longer exists in this world are left alone.
            if (e is null)
            {
                continue;
            }
            e.SetGlobalPosition(enemy.Position);
        }
        
        // Delete all tracks:
        var enemiesToRemove = world.GetEntitiesWith<EnemyDeathInfoComponent>();
        foreach (var enemy in enemiesToRemove)
        {
            enemy.Destroy();
        }
    }
}
