/*
 * Bit flags for lamps: DisableTriggerOnOff 1 and ForceStartAlwaysOn 2, combinable.
 */
using System;

namespace Road.StateMachines;

[Flags]
public enum LampProperties
{
    None = 0,
    DisableTriggerOnOff = 1,
    ForceStartAlwaysOn = 1 << 1,
}
