/*
 * Rebuilds the player's passive stats from the save's modifier list on each call. It sums them
 * into a fresh PassiveTotals through ApplyModifier, then writes each total back through the save's
 * setters. It clears the shared _uniqueModifiersCache first, so duplicates are tracked per call
 * only. Stamina, speed and skill blocking act on the player entity and are skipped when there is
 * none.
 */
using Bang;
using Bang.Entities;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Core.Runtime;
using Road.Core.Ui;
using Road.Services;

namespace Road.Systems
{
    public partial class PlayerPassiveUpdaterSystem
    {
        /// <summary>
        /// Sums every active modifier (buffs and equipped items) and writes the totals to the save
        /// and the player. A buff that does not stack counts once, however often it is listed.
        /// </summary>
        private static void UpdatePlayerPassives(World world, Entity? player, RoadSaveData save)
        {
            PassiveTotals totals = new();
            _uniqueModifiersCache.Clear();

            foreach (RuntimeModifierInfo runtime in save.Modifiers)
            {
                PassiveModifier modifier = runtime.Info.Modifier;
                // Only the first listing of a non-stacking modifier counts; a modifier with an
                // empty Id is never deduplicated and counts every time.
                if (modifier.Stack == PassiveModifier.StackStyle.DoNotStack && runtime.Info.Id != Guid.Empty &&
                    !_uniqueModifiersCache.Add(runtime.Info.Id))
                {
                    continue;
                }

                foreach ((PassiveModifiers kind, StatModifier stat) in modifier.Modifiers)
                {
                    ApplyModifier(kind, stat.GetBonusAmount(save), ref totals);
                }
            }

            save.SetStaminaDrainingPerMinute(totals.drainStaminaPerMinute);
            save.SetHealthRegenPerSecond(totals.healthRegenPerSecond);
            save.SetHealthDrainingPerSecond(totals.healthDrainPerSecond);
            save.SetAttackModifier(totals.attackMin.RoundToInt(), totals.attackMax.RoundToInt());
            save.SetCriticalChanceModifier(totals.criticalChance);
            save.SetMissChanceModifier(totals.missChance);
            save.SetStaggerImpactModifier(totals.staggerImpactModifier);
            // Multipliers are stored as 1 plus the summed bonus; with no modifiers this is 1, and
            // a total of 0.25 gives 1.25.
            save.SetExperienceMultiplier(1 + totals.experienceMultiplier);
            save.SetPoisonResistance(totals.poisonResistance);
            save.SetTemporaryInventoryModifier(totals.inventoryModifier);
            save.SetPlayerHealthModifier(world, totals.maxHealth);

            if (player is null)
            {
                return;
            }

            save.SetStaminaModifiers(player, totals.maxStamina, totals.staminaRecoverModifier, totals.staminaRegen, SetStaminaKind.KeepTempStamina);
            player.SetAgentSpeedMultiplier(0, 1 + totals.speed);

            // Blocking and lifting use the Buff origin only, so skills stopped for other origins
            // stay as they are.
            if (totals.stopSelected != StopSelectedFlags.None)
            {
                player.StopSelectedSkills(StopSelectedSkillOrigin.Buff, totals.stopSelected);
            }
            else
            {
                player.ResumeSelectedSkills(StopSelectedSkillOrigin.Buff);
            }
        }
    }
}
