/*
 * Bit flags; Cutscene combines bits 0 and 4 into the value 17.
 */
namespace Road.Core;

[Flags]
public enum AdvanceTimeFlags
{
    None = 0x0,
    SkipCheckForTimeSlotOnRule = 1 << 0,

    SkipWakeUpFlags = 1 << 4,

    Cutscene = SkipWakeUpFlags | SkipCheckForTimeSlotOnRule
}
