/*
 * Bit flags for talking to an NPC; SkipImportant (1) is the only option beyond None.
 */
using System;

namespace Road.StateMachines;

[Flags]
public enum NpcTalkToProperties
{
    None = 0,
    SkipImportant = 1,
}
