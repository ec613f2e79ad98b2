/*
 * Heal targets; Health is zero, the default, and Stamina is one.
 */
namespace Road.Interactions;

public enum HealMode
{
    Health,
    Stamina
}
