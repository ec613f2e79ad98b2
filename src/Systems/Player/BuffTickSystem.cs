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
    /// <summary>
    /// Applies passive buffs on fixed ticks to the player.
    /// </summary>
    [Filter(ContextAccessorFilter.AllOf, typeof(PlayerComponent))]
    internal class BuffTickSystem : IFixedUpdateSystem
    {
        float _lastTick = -1;
        readonly float _tickInterval = 0.5f;

        float _lastTickEverySecond = -1;
        readonly float _tickIntervalEverySecond = 1f;

        float _startedFreezeAt = -1;

        public BuffTickSystem()
        {
        }

        private void ApplyModifier(World world, RoadSaveData save, Entity player, PassiveModifiers mod, StatModifier stat)
        {
            // Stamina regen is scaled by the 0.5s interval, so the bonus works as an amount per
            // second.
            if (mod == PassiveModifiers.StaminaRegen) 
                SaveServices.RecoverStamina(world, save, player, stat.GetBonusAmount(save) * _tickInterval, StaminaAlertStyle.NoAlert, RecoverEffectFlags.PlaySounds);
        }
    }
}
