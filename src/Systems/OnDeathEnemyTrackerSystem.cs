/*
 * When the watched faction component is removed from an entity with an enemy id, records the
 * current save day as that enemy's death day in the all-enemies death tracker. The dictionary is
 * rebuilt with each call and written back stamped with today.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Road.Components;
using Road.Services;
using System.Collections.Immutable;

namespace Road.Systems;


[Filter(typeof(EnemyIdComponent))]
[Watch(typeof(FactionComponent))]
public class OnDeathEnemyTrackerSystem : IReactiveSystem
{
    public void OnAdded(World world, ImmutableArray<Entity> entities) { }

    public void OnModified(World world, ImmutableArray<Entity> entities) { }

    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {
        var imDict = ImmutableDictionary.CreateBuilder<int, EnemyDeathInfoComponent>();

        // Create a copy...
        Entity? tracker;
        // Existing deaths are copied into a builder because the tracker holds an immutable
        // dictionary. Without a death tracker, the data goes on the respawner tracker entity, or
        // else on a new entity.
        if ((tracker = world.TryGetUniqueEntityAllEnemiesDeathTracker()) != null)
        {
            var oldTracker = tracker.GetAllEnemiesDeathTracker();
            imDict.AddRange(oldTracker.EnemiesDied);
        }
        else
        {
            tracker = world.TryGetUniqueEntityAllEnemiesRespawnerTracker() ?? world.AddEntity();
        }

        var save = SaveServices.GetOrCreateSave();
        foreach (var e in entities)
        {
            if (e.TryGetEnemyId() is { } eId)
            {
                // Get the current day
                var enemyDeathInfo = new EnemyDeathInfoComponent(save.Time.Day);
                // A repeated death of the same id overwrites its earlier day.
                imDict[eId.Id] = enemyDeathInfo;
            }
        }

        tracker.SetAllEnemiesDeathTracker(imDict.ToImmutable(), save.Time.Day);
    }
}
