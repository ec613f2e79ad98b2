/*
 * Bit flags for the calendar: None, the only value, sets no bit.
 */
namespace Road.Assets;

[Flags]
public enum CalendarFlags
{
    None = 0,
}
