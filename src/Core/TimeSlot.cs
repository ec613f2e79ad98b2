/*
 * Time slots; Invalid is zero, Morning to Night are 1 to 3, and Never is -1.
 */
namespace Road.Core;

public enum TimeSlot
{
    Invalid,
    Morning, Afternoon, Night,
    Never = -1,
}
