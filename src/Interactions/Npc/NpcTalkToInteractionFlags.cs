/*
 * Bit flags for talking to an NPC; DoNotFacePlayer is the only option beyond None.
 */
using System;

namespace Road.Interactions.Npc;

[Flags]
public enum NpcTalkToInteractionFlags
{
    None = 0,

    DoNotFacePlayer = 1,
}
