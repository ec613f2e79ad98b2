/*
 * String names for combat and behaviour events such as hurt, miss, aggro, stun and attack, so
 * callers share one spelling.
 */
using Bang.Systems;

namespace Road.Data;

internal class EventConstants
{
    public const string Hurt = "hurt";
    public const string HurtCritical = "hurt_critical";
    public const string Miss = "miss";
    public const string Blunt = "blunt";
    /// <summary>
    /// Its value is "hit-shield", not the field name.
    /// </summary>
    public const string Shield = "hit-shield";
    public const string TiredAttempt = "tired-attempt";
    public const string CooldownAttempt = "cooldown-attempt";
    public const string Aggro = "aggro";
    public const string Deaggro = "deaggro";
    public const string Stun = "stun";
    public const string Recover = "recover";
    public const string Attack = "attack";
}
