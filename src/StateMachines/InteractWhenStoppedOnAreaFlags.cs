/*
 * Bit flags for interactions on stopping in an area: RepeatCheck 1 and RepeatEveryMapLoad 2.
 */
using System;

namespace Road.StateMachines;

[Flags]
public enum InteractWhenStoppedOnAreaFlags
{
    None = 0,
    RepeatCheck = 1,
    RepeatEveryMapLoad = 1 << 1,
}
