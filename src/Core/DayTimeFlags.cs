/*
 * Bit flags; Never takes bit 0, so its value is one.
 */
namespace Road.Core;

[Flags]
public enum DayTimeFlags
{
    None = 0,
    Never = 1,
}
