using System;

namespace Road.Services;

/// <summary>
/// UsedWhenEquipped is bit 0 and Anywhere is bit 4. ShowXOffset lays drawn effects out left to
/// right, ShowYOffset one per row.
/// </summary>
[Flags]
public enum InstantEffectsFlags
{
    None             = 0,
    UsedWhenEquipped = 1,
    ShowXOffset      = 1 << 1,
    ShowYOffset      = 1 << 2,
    Anywhere         = 1 << 4
}
