namespace Road.Core.Skills;

/// <summary>
/// Cooldown is 0 and so the default info id.
/// </summary>
public enum SkillInfoId
{
    /// <summary>
    /// Cooldown between skill uses
    /// </summary>
    Cooldown,

    /// <summary>
    /// PricklyPocket's water fountain and any other cooldown that multiplies "stamina recover" buff by x2.
    /// </summary>
    CooldownFast,

    /// <summary>
    /// Number of skill uses
    /// </summary>
    Count,
    Damage,
    Stamina,
}
