/*
 * At startup, builds the enemy respawner tracker on first run from each non-player prefab entity
 * with a faction and no DoNotRespawn, recording id, position, prefab and respawn cap. It then
 * respawns enemies whose death was logged at least two days earlier. The death tracker it reads is
 * kept by OnDeathEnemyTrackerSystem on the same entity when no separate one exists. Expired
 * entries are removed and the tracker is stamped with today, so another start on the same day does
 * nothing.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Diagnostics;
using Murder.Services;
using Road.Assets;
using Road.Components;
using Road.Services;
using System.Collections.Immutable;
using System.Numerics;
using Murder.Components;

namespace Road.Systems;

[Filter(typeof(PrefabRefComponent), typeof(FactionComponent))]
[Filter(ContextAccessorFilter.NoneOf, typeof(DoNotRespawnComponent))]
public class EnemyRespawnerInitializerSystem : IStartupSystem
{
    public void Start(Context context)
    {
        if (context.World.TryGetUniqueEntityAllEnemiesRespawnerTracker() is not { } map)
        {
            map = CreateEnemyTracker(context.World, context.Entities);
        }

        if (map.TryGetAllEnemiesDeathTracker() is not { } tracker)
            return;

        var save = SaveServices.GetOrCreateSave();

        // Either no enemies or enemies respawned this day, skip this tracking
        if (tracker.EnemiesDied.Count == 0 ||
            tracker.LastDayTracked >= save.Time.Day)
        {
            return;
        }

        var respawnTracker = map.GetAllEnemiesRespawnerTracker();

        const int daysUntilWeCanRespawn = 2;

        // For each enemy that died, check if we can respawn one day...
        var EnemiesDied = tracker.EnemiesDied;
        foreach (var (id, deathInfo) in tracker.EnemiesDied)
        {
            // For example, an enemy that died on day 4 respawns on day 6 or later. Expired entries
            // are dropped even when the respawn is skipped below.
            if (save.Time.Day - deathInfo.DiedAtDay >= daysUntilWeCanRespawn)
            {
                EnemiesDied = EnemiesDied.Remove(id);
                if (!respawnTracker.Enemies.TryGetValue(id, out var respawnInfo))
                {
                    GameLogger.Warning($"How did we track an enemy {id} that was not tracked before?");
                    continue;
                }

                // A missing cap never blocks respawning; only a cap at zero or below does.
                if (respawnInfo.MaxRespawn is { } maxRespawn && maxRespawn <= 0)
                {
                    // Don't respawn!
                    continue;
                }

                // Respawn
                var enemy = AssetServices.Create(context.World, respawnInfo.Prefab);
                // The new entity gets the original id as its enemy id, so later death and reset
                // tracking map it to the same respawn entry.
                enemy.SetEnemyId(id);
                enemy.SetPosition(respawnInfo.Position);
            }
        }

        map.SetAllEnemiesDeathTracker(EnemiesDied, save.Time.Day);
    }

    public static Entity CreateEnemyTracker(World world, ImmutableArray<Entity> entities)
    {
        var imDict = ImmutableDictionary.CreateBuilder<int, RespawnableEnemyIdentifier>();
        
        foreach (var enemy in entities)
        {
            // Let's only track enemies with NO respawn components
            if (enemy.HasDoNotRespawn())
                continue;
            if (enemy.HasPlayer())
                continue; // Just in case!

            if (enemy.GetGlobalPositionIfValid() is Vector2 pos && 
                enemy.EntityId is int id)
            {
                // Entries are keyed by the entity id at the time of tracking. EntityId is stored
                // so that ResetEnemiesPositionOnReloadSystem can look up the live entity later.
                imDict[id] = new(id, pos, enemy.GetPrefabRef().AssetGuid)
                {
                    EntityId = id,
                    MaxRespawn = enemy.TryGetMaximumNumberOfRespawnsForEnemy()?.Maximum
                };
                enemy.SetEnemyId(id);
            }
        }

        return world.AddEntity(new AllEnemiesRespawnerTrackerComponent(imDict.ToImmutable()));
    }
}
