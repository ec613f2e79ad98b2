/*
 * Barduc match sides; None, zero, is the default and means no team.
 */
namespace Road.Barduc;

public enum BarducTeam
{
    None,
    Player,
    Enemy,
}
