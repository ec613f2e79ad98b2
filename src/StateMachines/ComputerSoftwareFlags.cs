/*
 * Bit flags for computer software; ShowAsLocked (1) is the only option beyond None.
 */
using System;

namespace Road.StateMachines;

[Flags]
public enum ComputerSoftwareFlags
{
    None    = 0,
    ShowAsLocked   = 1,
}
