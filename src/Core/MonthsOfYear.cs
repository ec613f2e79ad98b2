/*
 * Season bits 0 to 3; All combines them into 15, and None is zero.
 */
namespace Road.Core;

[Flags]
public enum MonthsOfYear
{
    None,
    Spring = 1 << 0,
    Summer = 1 << 1,
    Fall = 1 << 2,
    Winter = 1 << 3,
    All = Spring | Summer | Fall | Winter,
}
