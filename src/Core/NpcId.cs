/*
 * NPC ids numbered in order from None, zero, to Zealot, 23; inserting a member anywhere but the
 * end would shift every later ordinal.
 */
using Murder;

namespace Road.Core;

public enum NpcId
{
    None,
    Aurora,
    Cosmo,
    Bianca,
    Edgar,
    Gunter,
    Ex,
    Thomas,
    Monica,
    Hunter,
    BugFriend,
    Tigela,
    Helena,
    Jacques,
    Laika,
    Sword,
    Luna,
    No17,
    Baleos,
    Frog,
    Player,
    Moth,
    Henchman,
    Zealot,
}
