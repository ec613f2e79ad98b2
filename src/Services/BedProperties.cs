/*
 * Bit flags for going to bed; Normal is 0, with ForceNoCrash 1 and KeepSword 2 combinable.
 */
using System;

namespace Road.Services;

[Flags]
public enum BedProperties
{
    Normal = 0,
    ForceNoCrash = 1,
    KeepSword = 2,
}
