/*
 * Bit flags for gaining money; SkipSounds (1) and ShowPrompt (2) can be combined.
 */
using System;

namespace Road.Interactions.Items;

[Flags]
public enum AcquireMoneyFlags
{
    None    = 0,
    SkipSounds = 1,
    ShowPrompt = 1 << 1,
}
