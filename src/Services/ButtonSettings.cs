/*
 * Bit flags for a button; Deactivated (1) is the only option beyond None.
 */
using System;

namespace Road.Services;

[Flags]
public enum ButtonSettings
{
    None        = 0,
    Deactivated = 1,
}
