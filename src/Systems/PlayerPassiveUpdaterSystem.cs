/*
 * Records RefreshMessages sent to the player as a pending flag. On the next Update it calls
 * UpdatePlayerPassives with the save from GetOrCreateSave. PassiveTotals is a running sum of
 * modifier values, and ApplyModifier adds one modifier into it according to its kind.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Murder.Diagnostics;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Messages;
using Road.Services;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Bang.Components;
using Bang.Systems;

namespace Road.Systems
{
    /// <summary>
    /// Listens for passive items and refresh messages on player, then recalculates passives
    /// </summary>
    [DoNotPause]
    [Filter(typeof(PlayerComponent))]
    [Messager(typeof(RefreshMessage))]
    public partial class PlayerPassiveUpdaterSystem : IUpdateSystem, IMessagerSystem
    {
        /// <summary>
        /// Set by every message received and cleared before each recompute. A message raised during
        /// the recompute sets it again.
        /// </summary>
        bool _pendingNotification = false;
        private static readonly HashSet<Guid> _uniqueModifiersCache = new();

        public void Update(Context context)
        {
            // Stays null when no player entity matches. UpdatePlayerPassives is still called with
            // null.
            Entity? entity = null;
            if (context.HasAnyEntity)
            {
                entity = context.Entity;
            }

            if (_pendingNotification)
            {
                _pendingNotification = false;
                var save = SaveServices.GetOrCreateSave();
                UpdatePlayerPassives(context.World, entity, save);
                // A second pass handles refreshes raised by the first one. If a third would be
                // needed, GameLogger.Verify reports it, but no further pass runs.
                if (_pendingNotification)
                {
                    _pendingNotification = false;
                    UpdatePlayerPassives(context.World, entity, save);
                    GameLogger.Verify(!_pendingNotification, "Attempting to update player *again*?");
                }
            }
        }

        public void OnMessage(World world, Entity entity, IMessage message)
        {
            _pendingNotification = true;
        }

        /// <summary>
        /// Auto layout lets the runtime order these fields freely, since the struct is only used in
        /// managed code.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct PassiveTotals
        {
            public float speed;

            public float maxStamina;

            public float staminaRecoverModifier;

            public float staminaRegen;

            public float drainStaminaPerMinute;

            public float maxHealth;

            public float attackMin;

            public float attackMax;

            public float criticalChance;

            public float missChance;

            public float staggerImpactModifier;

            public float experienceMultiplier;

            public int inventoryModifier;

            public int healthRegenPerSecond;

            public int healthDrainPerSecond;

            public float poisonResistance;

            public StopSelectedFlags stopSelected;
        }
        /// <summary>
        /// Adds value onto the total selected by modifier, and repeated modifiers of one kind
        /// simply sum. Kinds not listed leave the totals unchanged.
        /// </summary>
        private static void ApplyModifier(PassiveModifiers modifier, float value, ref PassiveTotals totals)
        {
            switch (modifier)
            {
                case PassiveModifiers.Speed:
                    totals.speed += value;
                    break;
                case PassiveModifiers.Stamina:
                    totals.maxStamina += value;
                    break;
                case PassiveModifiers.StaminaRecover:
                    totals.staminaRecoverModifier += value;
                    break;
                case PassiveModifiers.StaminaRegen:
                    totals.staminaRegen += value;
                    break;
                case PassiveModifiers.DrainStaminaPerMinute:
                    totals.drainStaminaPerMinute += value;
                    break;
                case PassiveModifiers.MaxHealth:
                    totals.maxHealth += value;
                    break;
                case PassiveModifiers.AttackMin:
                    totals.attackMin += value;
                    break;
                case PassiveModifiers.AttackMax:
                    totals.attackMax += value;
                    break;
                // Attack shifts both bounds. Attack 2 applied to min 1 and max 3 gives 3 and 5.
                case PassiveModifiers.Attack:
                    totals.attackMin += value;
                    totals.attackMax += value;
                    break;
                case PassiveModifiers.CriticalChance:
                    totals.criticalChance += value;
                    break;
                case PassiveModifiers.MissChance:
                    totals.missChance += value;
                    break;
                case PassiveModifiers.StaggerImpact:
                    totals.staggerImpactModifier += value;
                    break;
                case PassiveModifiers.XpMultiplier:
                    totals.experienceMultiplier += value;
                    break;
                case PassiveModifiers.InventorySpace:
                    // Integer totals take the rounded value, so 1.6 adds 2.
                    totals.inventoryModifier += value.RoundToInt();
                    break;
                case PassiveModifiers.HealthRegen:
                    totals.healthRegenPerSecond += value.RoundToInt();
                    break;
                case PassiveModifiers.DrainHealthPerSecond:
                    totals.healthDrainPerSecond += value.RoundToInt();
                    break;
                case PassiveModifiers.PoisonResistance:
                    totals.poisonResistance += value;
                    break;
                case PassiveModifiers.CantAttackOrDashOrUseItem:
                    // The value is ignored. The flags are ORed in and stay set for the rest of
                    // this accumulation.
                    totals.stopSelected |= StopSelectedFlags.Sword | StopSelectedFlags.Pocket | StopSelectedFlags.Dash;
                    break;
            }

        }

    }
}
