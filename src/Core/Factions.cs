/*
 * Factions; None, zero, is the default, followed by Player and Enemies.
 */
namespace Road.Core;

public enum Factions
{
    None,
    Player,
    Enemies,
}
