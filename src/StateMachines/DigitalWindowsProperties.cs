/*
 * Bit flags for digital windows, set at bits 0, 4 and 8: RestartAfterEnd 1, Error 16, Loop 256.
 */
using System;

namespace Road.StateMachines;

[Flags]
public enum DigitalWindowsProperties
{
    None        = 0,
    RestartAfterEnd = 1,
    Error       = 1 << 4,
    Loop        = 1 << 8
}
