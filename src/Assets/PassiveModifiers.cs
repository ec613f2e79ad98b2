/*
 * Passive modifier kinds; the Description attributes give some members a display label that
 * differs from their name, such as Health for MaxHealth.
 */
using System.ComponentModel;

namespace Road.Assets;

public enum PassiveModifiers {
    None,
    Speed,
    Stamina,
    [Description("Health")]
    MaxHealth,
    XpMultiplier,
    [Description("Stamina/sec")]
    StaminaRegen,
    [Description("Min damage")]
    AttackMin,
    [Description("Max damage")]
    AttackMax,
    RandomStatus,
    CriticalChance,
    StaggerImpact,
    HealthRegen,
    DrainStaminaPerMinute,
    [Description("Breath recover")]
    StaminaRecover,
    MissChance,
    InventorySpace,
    DrainHealthPerSecond,
    PoisonResistance,
    Attack,
    CantAttackOrDashOrUseItem,
    /// <summary>
    /// Total is 20, the number of members above it, None included.
    /// </summary>
    Total,
}
