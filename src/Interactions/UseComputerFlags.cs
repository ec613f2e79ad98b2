/*
 * Bit flags for using a computer; KeepPalette (1) is the only option beyond None.
 */
using System;

namespace Road.Interactions;

[Flags]
public enum UseComputerFlags
{
    None = 0,
    KeepPalette = 1,
}
