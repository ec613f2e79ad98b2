/*
 * Pairs a DaysOfWeek with a TimeSlotFlags value, and both are flag enums, so one value can cover
 * several days and several time slots at once.
 */
using Bang.Components;
using Bang;
using Road.Core;
using Murder;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Core.Dialogs;
using Murder.Core.Geometry;


namespace Road.Components;

public readonly struct DayOpenInformation(DaysOfWeek day, TimeSlotFlags time) 
{
    public readonly DaysOfWeek Day = day;
    public readonly TimeSlotFlags Time = time;
}
