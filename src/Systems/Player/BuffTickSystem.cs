/*
 * Runs timed effects for the player on each fixed update. While a freeze-world entity exists
 * nothing ticks, and when it goes away the time-sensitive buffs in the save are pushed back by the
 * time spent frozen. Every 0.5 s it checks time-sensitive buffs and applies the passive effects of
 * every saved modifier. Every 1 s it applies health regeneration and health drain. The timer
 * fields hold the Game.Now of their last tick, and -1 means none yet.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Attributes;
using Murder.Diagnostics;
using Murder.Services;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Core.Ui;
using Road.Services;

namespace Road.Systems.Player
{
    [Filter(ContextAccessorFilter.AllOf, typeof(PlayerComponent))]
    internal class BuffTickSystem : IFixedUpdateSystem
    {
        /// <summary>
        /// Game.Now of the last half-second tick. Starting at -1 makes the first unfrozen frame
        /// tick at once.
        /// </summary>
        float _lastTick = -1;
        readonly float _tickInterval = 0.5f;

        float _lastTickEverySecond = -1;
        readonly float _tickIntervalEverySecond = 1f;

        /// <summary>
        /// Game.Now when the current freeze began, or -1 when the world is not frozen.
        /// </summary>
        float _startedFreezeAt = -1;

        public BuffTickSystem()
        {
        }

        public void FixedUpdate(Context context)
        {
            if (!context.HasAnyEntity)
            {
                return;
            }

            World world = context.World;

            // Nothing ticks while the world is frozen, and timed buffs are pushed back by the time
            // spent frozen.
            if (world.TryGetUniqueEntityFreezeWorld() is not null)
            {
                // Only the first frozen frame records the start, so the whole frozen span is
                // measured.
                if (_startedFreezeAt == -1)
                {
                    _startedFreezeAt = Game.Now;
                }
                return;
            }

            RoadSaveData save = SaveServices.GetOrCreateSave();
            // This runs on the first frame after a freeze. For example, a freeze from 10.0 to 13.5
            // delays the buffs by 3.5 s, and then the marker is reset.
            if (_startedFreezeAt != -1)
            {
                save.DelayTimeSensitiveBuffs(Game.Now - _startedFreezeAt);
                _startedFreezeAt = -1;
            }

            Entity player = context.Entity;
            // The timer is set to Game.Now rather than advanced by the interval, so ticks follow
            // frame times and can drift.
            if (Game.Now - _lastTick >= _tickInterval)
            {
                _lastTick = Game.Now;
                save.CheckTimeSensitiveBuffs(world);

                foreach (var modifier in save.Modifiers)
                {
                    foreach ((PassiveModifiers mod, StatModifier stat) in modifier.Info.Modifier.Modifiers)
                    {
                        ApplyModifier(world, save, player, mod, stat);
                    }
                }
            }

            if (Game.Now - _lastTickEverySecond >= _tickIntervalEverySecond)
            {
                _lastTickEverySecond = Game.Now;
                // Regeneration applies only while health is below the modified maximum. The heal
                // amount itself is not clamped here.
                if (save.HealthRegenPerSecond > 0 && save.Health < save.MaxHealthWithModifier)
                {
                    save.HealPlayerInstantly(world, save.HealthRegenPerSecond);
                }
                // Drain applies every second whenever its rate is positive, whatever the current
                // health.
                if (save.HealthDrainingPerSecond > 0)
                {
                    SaveServices.PassiveDamage(world, save, player, save.HealthDrainingPerSecond);
                }
            }
        }

        /// <summary>
        /// Only StaminaRegen has an effect here. Its bonus is multiplied by the 0.5 s interval, so
        /// it acts as a per-second rate: a bonus of 4 recovers 2 stamina per tick, without an
        /// alert.
        /// </summary>
        private void ApplyModifier(World world, RoadSaveData save, Entity player, PassiveModifiers mod, StatModifier stat)
        {
            if (mod == PassiveModifiers.StaminaRegen) 
                SaveServices.RecoverStamina(world, save, player, stat.GetBonusAmount(save) * _tickInterval, StaminaAlertStyle.NoAlert, RecoverEffectFlags.PlaySounds);
        }
    }
}
