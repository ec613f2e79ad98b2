using System;

namespace Road.Services;

/// <summary>
/// UsedWhenEquipped is bit 0 and Anywhere is bit 4, so bits 1 to 3 are unused.
/// </summary>
[Flags]
public enum InstantEffectsFlags
{
    None             = 0,
    UsedWhenEquipped = 1,
    Anywhere         = 1 << 4
}
