/*
 * Saved, runtime-only crop progress: a count of processed days and the last day that was checked.
 */
using Bang.Components;
using Murder.Utilities.Attributes;
using Murder.Attributes;
using System.Numerics;
namespace Road.Components;

[RuntimeOnly, PersistOnSave]
public readonly struct CropComponent : IComponent
{
    public readonly int DaysProcessed = 0;
    public readonly int LastDayChecked = 0;

    public CropComponent(int daysProcessed, int lastDayTracked)
    {
        DaysProcessed = daysProcessed;
        LastDayChecked = lastDayTracked;
    }

    /// <summary>
    /// Returns a copy with only the checked day changed; for example, (3, 10) updated with day 11
    /// becomes (3, 11).
    /// </summary>
    public CropComponent UpdateDayChecked(int day)
    {
        return new CropComponent(DaysProcessed, day);
    }
}
