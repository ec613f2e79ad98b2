/*
 * Sound times of day with Morning at zero; TimeSlot puts Morning at one, so casting between the
 * two shifts values.
 */
namespace Road.Core.Sounds;

public enum TimeOfDay
{
    Morning,
    Afternoon,
    Night
}
