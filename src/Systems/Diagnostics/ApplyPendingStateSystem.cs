/*
 * At world startup, applies a game-state asset that the save has marked as pending. It advances
 * the save's clock to the asset's day and time, forces a notification, rechecks time-sensitive
 * buffs and applies the rest of the state info. It then clears the pending id and sets up the
 * player. Nothing happens when there is no save, no pending id, or no asset with that id; in the
 * last case the id stays pending.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Road.Assets;
using Road.Services;
using Murder;
using Murder.Assets;
using Murder.Diagnostics;
using Murder.Core;

namespace Road.Systems.Diagnostics;

[Filter(ContextAccessorFilter.None)]
public partial class ApplyPendingStateSystem : IStartupSystem
{
    /// <summary>
    /// This set is static, so it outlives a single world; it is emptied each time a pending state
    /// starts being applied.
    /// </summary>
    private static readonly HashSet<Guid> _previouslyAppliedStates = [];
    
    public void Start(Context context)
    {
        RoadSaveData? save = SaveServices.TryGetSave();
        if (save?.PendingGameStateToApply == null)
        {
            return;
        }

        ApplyPendingSaveInfo(context.World, save);
    }

    private static void ApplyPendingSaveInfo(World world, RoadSaveData save)
    {
        GameStateInfo? info = save.PendingGameStateToApply != null ? 
            Game.Data.TryGetAsset<GameStateAsset>(save.PendingGameStateToApply.Value)?.Info : null;
        if (info is null)
        {
            return;
        }

        //We start applying !!
        _previouslyAppliedStates.Clear();

        if (info.StartAtDay is int day)
        {
            save.AdvanceTimeToDay(world, day);
        }

        if (info.StartAtTime is float time)
        {
            save.AdvanceTimeTo(world, time);
        }

        // Notify that this slot has changed.
        save.AdvanceTimeTo(world, save.Time.Day, save.Time.TimeRatio, forceNotify: true);

        // makes sure the buffs are on the entities iff the timing is right
        save.CheckTimeSensitiveBuffs(world);
        
        Entity? player = world.TryGetUniqueEntityPlayer();
        // A missing player is only logged. The state is still applied, but the health override and
        // player initialisation are skipped.
        if (player is null)
        {
            GameLogger.Error("Loading state without a player on the map?");
        }

        ApplyGameStateInfo(info, world, save, player);
        
        // Rain is forced again after the state is applied when the quest blackboard says it is
        // raining.
        if(save.QuestBlackboard.IsRaining)
            save.ForceRainToday(world, 0.40f);
        save.ApplyAfterAdvanceTime(world, RoadSaveData.OnSlotChangeFlags.Notify);
        
        save.PendingGameStateToApply = null;

        if (player is not null)
        {
            if (info.Settings.Health is int health)
            {
                save.ForceMaxHealthTo(world, health);
            }

            PlayerServices.InitializePlayer(world, player, NpcInitializeFlags.None);
        }
        WorldEventsTracker.PreprocessWorldEvents(world, CreateWorldFlags.NoWanderingEntities);
    }
}
