/*
 * Bit flags for how a buff list is shown; each of the eight options has its own bit, from 1
 * through 128.
 */
using System;

namespace Road.Services;

[Flags]
public enum BuffListStyle
{
    None = 0,
    Removed = 1,
    WithDescription = 1 << 1,
    WithDescriptionIfLessThanThree = 1 << 2,
    WithModifiersDescription = 1 << 3,
    CheckForStack = 1 << 4,
    OnlyPermanentBuffs = 1 << 5,
    FadeIfAlreadyPresent = 1 << 6,
    IncludePermanent = 1 << 7,
}
