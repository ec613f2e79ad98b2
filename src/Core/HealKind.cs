/*
 * Heal kinds; None, zero, is the default, and Instant is the only heal.
 */
namespace Road.Core;

public enum HealKind
{
    None,
    Instant,
}
