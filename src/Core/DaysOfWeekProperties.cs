/*
 * Lookup tables and conversions between the week-day and time-slot enums and their integer and
 * flag forms. Index n of Days matches ToDayOfWeek(n) and DayOfWeekToInt, so the three stay in the
 * same order.
 */
using Road.Assets;
using Road.Services;

namespace Road.Core;

public static class DaysOfWeekProperties
{
    public static readonly DaysOfWeek[] Days = [DaysOfWeek.Dreamend, DaysOfWeek.Moonsday, 
                                                DaysOfWeek.Treeday, DaysOfWeek.Wavesday, 
                                                DaysOfWeek.Thorneday, DaysOfWeek.Flamedawn, 
                                                DaysOfWeek.Starend];

    public static readonly TimeSlot[] Slots = [TimeSlot.Morning, TimeSlot.Afternoon, TimeSlot.Night];
    public static readonly TimeSlotFlags[] SlotFlags = [TimeSlotFlags.Morning, TimeSlotFlags.Afternoon, TimeSlotFlags.Night];
    /// <summary>
    /// Slots and SlotFlags cover only the three real slots, while this list also holds Never.
    /// </summary>
    public static readonly TimeSlotFlags[] SlotFlagsWithNever = [TimeSlotFlags.Morning, TimeSlotFlags.Afternoon, TimeSlotFlags.Night, TimeSlotFlags.Never];

    public static TimeSlotFlags ToSlotFlag(this TimeSlot flags) => flags switch
    {
        TimeSlot.Morning => TimeSlotFlags.Morning,
        TimeSlot.Afternoon => TimeSlotFlags.Afternoon,
        TimeSlot.Night => TimeSlotFlags.Night,
        TimeSlot.Never => TimeSlotFlags.Never,
        _ => TimeSlotFlags.Invalid
    };

    /// <summary>
    /// Only an exact single flag is matched, so a combined value such as Morning | Night falls
    /// through to TimeSlot.Invalid.
    /// </summary>
    public static TimeSlot ToSlot(this TimeSlotFlags flags) => flags switch
    {
        TimeSlotFlags.Morning => TimeSlot.Morning,
        TimeSlotFlags.Afternoon => TimeSlot.Afternoon,
        TimeSlotFlags.Night => TimeSlot.Night,
        TimeSlotFlags.Never => TimeSlot.Never,
        _ => TimeSlot.Invalid
    };

    /// <summary>
    /// Any value outside 0 to 5, such as 7 or -1, yields Starend, so callers pass an index already
    /// reduced to the week.
    /// </summary>
    public static DaysOfWeek ToDayOfWeek(this int dayOfWeek) => dayOfWeek switch
    {
        0 => DaysOfWeek.Dreamend,
        1 => DaysOfWeek.Moonsday,
        2 => DaysOfWeek.Treeday,
        3 => DaysOfWeek.Wavesday,
        4 => DaysOfWeek.Thorneday,
        5 => DaysOfWeek.Flamedawn,
        _ => DaysOfWeek.Starend,
    };

    /// <summary>
    /// Any unmatched value returns 6, the same as Starend.
    /// </summary>
    public static int DayOfWeekToInt(DaysOfWeek dayOfWeek) => dayOfWeek switch
    {
        DaysOfWeek.Dreamend => 0,
        DaysOfWeek.Moonsday => 1,
        DaysOfWeek.Treeday => 2,
        DaysOfWeek.Wavesday => 3,
        DaysOfWeek.Thorneday => 4,
        DaysOfWeek.Flamedawn => 5,
        _ => 6,
    };

}
