/*
 * Bit flags for doors; SetToFloorWhenOpened (1) is the only option beyond None.
 */
using System;

namespace Road.StateMachines;

[Flags]
public enum DoorFlags
{
    None = 0,
    SetToFloorWhenOpened = 1,
}
