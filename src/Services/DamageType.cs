/*
 * Bit flags describing a damage event, such as Player or Enemy, Critical, Sword or Explosion; each
 * member has its own bit, from 1 through 256.
 */
using System;

namespace Road.Services;

[Flags]
    public enum DamageType
    {
        None = 0,
        Player = 1,
        Enemy = 1 << 1,
        Critical = 1 << 2,
        Sword = 1 << 3,
        Miss = 1 << 4,               // Riposte
        Stamina = 1 << 5,            // Damage that comes from over-exertion
        NonLethal = 1 << 6,          // Lasers
        Explosion = 1 << 7,
    FullyResisted = 1 << 8,
}
