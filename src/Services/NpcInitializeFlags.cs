/*
 * Bit flags for NPC setup: DoNotActivate 1 and ForceReset 2, combinable.
 */
using System;

namespace Road.Services;

[Flags]
public enum NpcInitializeFlags
{
    None = 0,
    DoNotActivate = 1,
    ForceReset = 2,
}
