/*
 * Time slot bits; bit 1 is skipped, so Afternoon is 4, not 2, and Night is 8.
 */
namespace Road.Core;

[Flags]
public enum TimeSlotFlags
{
    Invalid = 0,
    Morning = 1 << 0,
    Afternoon = 1 << 2,
    Night = 1 << 3,
    Never = 1 << 4,
}
