/*
 * Puts tracked enemies back at their recorded prefab and position and destroys any enemy entity
 * lacking an enemy id. This runs on a reset message, or at startup on maps set to reset live
 * enemies on the next day. At startup the map's checked-on day gates the work: the first visit
 * only stores today, and a later start resets once when the save day has advanced.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Diagnostics;
using Road.Messages;
using Road.Assets;
using Road.Components;
using Road.Components.Interactions;
using Road.Services;
using System.Collections.Immutable;
using Murder.Services;

namespace Road.Systems;

[Filter(typeof(AllEnemiesRespawnerTrackerComponent))]
[Messager(typeof(ResetMessage))]
public class ResetEnemiesPositionOnReloadSystem : IStartupSystem, IMessagerSystem
{
    public void Start(Context context)
    {
        if (!context.HasAnyEntity)
            return;

        if (context.World.TryGetUniqueEntityMapRespawnerProperties() is not { } mapEntity)
        {
            return;
        }

        if (mapEntity.GetMapRespawnerProperties().Settings != RespawnerSettings.ResetLiveEnemiesOnNextDay)
        {
            return;
        }

        var save = SaveServices.GetOrCreateSave();
        CheckedOnDayComponent checkedOnDayComponent;
        if (mapEntity.TryGetCheckedOnDay() is { } checkedOnDayTry)
        {
            checkedOnDayComponent = checkedOnDayTry;
        }
        else
        {
            mapEntity.SetCheckedOnDay(save.Time.Day);
            return;
        }

        if (checkedOnDayComponent.Day >= save.Time.Day)
        {
            // Already resetted
            return;
        }

        // context.Entity is the respawner tracker matched by the filter, and the earlier
        // HasAnyEntity check ensures there is one.
        AllEnemiesRespawnerTrackerComponent tracker = context.Entity.GetAllEnemiesRespawnerTracker();
        Reset(context.World, tracker);

        mapEntity.SetCheckedOnDay(save.Time.Day);
    }

    public void OnMessage(World world, Entity entity, IMessage message)
    {
        if (world.TryGetUniqueAllEnemiesRespawnerTracker() is { } tracker)
        {
            Reset(world, tracker);
        }
    }

    private void Reset(World world, AllEnemiesRespawnerTrackerComponent tracker)
    {
        foreach (var (_, info) in tracker.Enemies)
        {
            // Enemies with no live entity under the stored id are skipped.
            if (world.TryGetEntity(info.EntityId) is { } e)
            {
                //Teleport enemy back
                AssetServices.ReplaceEntity(world, e, info.Prefab);
                e.SetPosition(info.Position);
            }
        }

        var allEnemies = world.GetEntitiesWith(typeof(IsEnemyComponent));
        foreach (var e in allEnemies)
        {
            // Enemies without an enemy id were never recorded for respawning, so they are removed
            // rather than reset.
            if (!e.HasEnemyId())
            {
                e.Destroy();
            }
        }
    }
}
