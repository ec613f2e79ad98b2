/*
 * Advances the saved time of day every frame and mirrors it into the gameplay and sound
 * blackboards. Start creates a tracker entity if none matched the filter. It then pushes the
 * current time of day and rain intensity to the sound blackboard and runs the midnight check.
 * Update raises TimeRatio at a rate chosen per slot and caps it just below the slot's maximum, but
 * it does nothing while a freeze-world entity exists. Slot-change messages refresh the per-slot
 * flags and the sound time of day, while the midnight flag follows TimeRatio reaching exactly 1.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Core.Sounds;
using Road.Messages;
using Road.Services;
using Road.Core.Dialogs;

namespace Road.Systems
{
    [Filter(typeof(TimeSlotChangeTrackerComponent))]
    [Messager(typeof(OnTimeSlotChangeMessage))]
    public class DayTimeTrackerSystem : IStartupSystem, IUpdateSystem, IMessagerSystem
    {
        public void Start(Context context)
        {
            if (!context.HasAnyEntity)
            {
                context.World.AddEntity(new TimeSlotChangeTrackerComponent());
            }

            var save = SaveServices.GetOrCreateSave();
            var timeOfDay = save.Time.Slot.ToSoundTimeOfDay();
            SaveServices.SetSoundValue("TimeOfDay", timeOfDay);
            SaveServices.SetSoundValue("RainIntensity", save.SoundBlackboard.RainIntensity);

            UpdateBlackboardVariables(context.World, save);
        }

        public void Update(Context context)
        {
            var save = SaveServices.GetOrCreateSave();

            // While the world is frozen, time does not advance, but the midnight check still runs
            // so the flag stays in step with the ratio.
            if (context.World.TryGetUniqueEntityFreezeWorld() is not null)
            {
                UpdateBlackboardVariables(context.World, save);
                return;
            }

            var roadData = LibraryServices.GetRoadLibrary();
            var time = save.Time;

            // increase time
            float increaseTimeRatio;
            // Each rate is 1 / (duration * 60), so the ratio grows by a full 1 after duration * 60
            // units of Game.DeltaTime. For example, a MorningDuration of 10 gives 1/600 per unit.
            switch (time.Slot)
            {
                case TimeSlot.Morning:
                    increaseTimeRatio = 1f / (roadData.MorningDuration * 60);
                    break;

                case TimeSlot.Afternoon:
                    increaseTimeRatio = 1f / (roadData.AfternoonDuration * 60);
                    break;

                case TimeSlot.Night:
                    increaseTimeRatio = 1f / (roadData.NightDuration * 60);
                    break;

                // Never has a rate of zero, so the increase block below is skipped and time stands
                // still.
                case TimeSlot.Never:
                    increaseTimeRatio = 0;
                    break;

                default:
                    // An unknown slot returns before the blackboard update, so the midnight check
                    // is skipped for that frame.
                    GameLogger.Error($"Unknown time slot: " + time.Slot);
                    return;
            }

            if (save.Time.Slot != TimeSlot.Never && time.TimeRatio < time.MinimumTimeRatioForSlot)
            {
                // While the ratio is below the slot's minimum, the FastDuration rate replaces the
                // slot rate so time quickly catches up to the slot's start.
                increaseTimeRatio = 1f / (roadData.FastDuration * 60);
            }

            if (increaseTimeRatio > 0)
            {
                float newTimeRatio = save.Time.TimeRatio;
                newTimeRatio += Game.DeltaTime * increaseTimeRatio;

                // The ratio is clamped just under the slot maximum, so this system never moves
                // time into the next slot by itself; a time already at midnight stays there.
                if (newTimeRatio > time.MaximumTimeRatioForSlot - .0001f)
                {
                    // For example, with a maximum of 0.5 the cap is 0.4999, so 0.4998 plus a step
                    // of 0.0003 is stored as 0.4999. Math.Max keeps a ratio already above the cap
                    // from being pulled back down.
                    newTimeRatio = Math.Max(time.TimeRatio, time.MaximumTimeRatioForSlot - .0001f);
                }

                // IncreaseTime receives the new absolute ratio, not the step.
                save.IncreaseTime(newTimeRatio);
            }

            UpdateBlackboardVariables(context.World, save);
        }

        private static void UpdateBlackboardVariables(World world, Assets.RoadSaveData save)
        {
            // Midnight is detected only when TimeRatio is exactly 1. The flag is set once and
            // cleared as soon as the ratio moves off 1.
            if (save.Time.TimeRatio == 1)
            {
                // Activate only one time.
                if (!save.GameplayBlackboard.IsMidnight)
                {
                    var player = world.TryGetUniqueEntityPlayer();

                    // Without a player, the method returns before setting the flag, so the message
                    // and the flag are retried every frame until a player exists.
                    if (player is null)
                        return;

                    player.SendIsMidnightMessage();

                    SaveServices.SetGameplayValue(nameof(GameplayBlackboard.IsMidnight), true);
                    // At midnight the sound time of day is forced to Night, whatever the current
                    // slot is.
                    SaveServices.SetSoundValue(nameof(SoundBlackboard.TimeOfDay), TimeOfDay.Night);
                }
            }
            else if (save.GameplayBlackboard.IsMidnight)
            {
                SaveServices.SetGameplayValue(nameof(GameplayBlackboard.IsMidnight), false);
            }
        }

        /// <summary>
        /// Keeps exactly one of IsMorning, IsAfternoon, IsNight and IsNever true, the one matching
        /// the current slot. Each flag is written only when its value must change, and the sound
        /// time of day only when it differs.
        /// </summary>
        private static void OnTimeSlotChange(Assets.RoadSaveData save)
        {
            var timeOfDay = save.Time.Slot.ToSoundTimeOfDay();

            if (save.Time.Slot == TimeSlot.Morning)
            {
                // Activate only one time.
                if (!save.GameplayBlackboard.IsMorning)
                    SaveServices.SetGameplayValue(nameof(GameplayBlackboard.IsMorning), true);
            }
            else if (save.GameplayBlackboard.IsMorning)
            {
                SaveServices.SetGameplayValue(nameof(GameplayBlackboard.IsMorning), false);
            }
            if (save.Time.Slot == TimeSlot.Afternoon)
            {
                // Activate only one time.
                if (!save.GameplayBlackboard.IsAfternoon)
                    SaveServices.SetGameplayValue(nameof(GameplayBlackboard.IsAfternoon), true);
            }
            else if (save.GameplayBlackboard.IsAfternoon)
            {
                SaveServices.SetGameplayValue(nameof(GameplayBlackboard.IsAfternoon), false);
            }
            if (save.Time.Slot == TimeSlot.Night)
            {
                // Activate only one time.
                if (!save.GameplayBlackboard.IsNight)
                    SaveServices.SetGameplayValue(nameof(GameplayBlackboard.IsNight), true);
            }
            else if (save.GameplayBlackboard.IsNight)
            {
                SaveServices.SetGameplayValue(nameof(GameplayBlackboard.IsNight), false);
            }
            if (save.Time.Slot == TimeSlot.Never)
            {
                // Activate only one time.
                if (!save.GameplayBlackboard.IsNever)
                    SaveServices.SetGameplayValue(nameof(GameplayBlackboard.IsNever), true);
            }
            else if (save.GameplayBlackboard.IsNever)
            {
                SaveServices.SetGameplayValue(nameof(GameplayBlackboard.IsNever), false);
            }
            if (save.SoundBlackboard.TimeOfDay != timeOfDay)
            {
                SaveServices.SetSoundValue(nameof(SoundBlackboard.TimeOfDay), timeOfDay);
            }
        }

        public void OnMessage(World world, Entity entity, IMessage message)
        {
            // The message content is not read; the current slot is taken from the save.
            OnTimeSlotChange(SaveServices.GetOrCreateSave());
        }
    }
}
