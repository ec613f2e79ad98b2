namespace Road.Assets;

/// <summary>
/// Groups break activities in the take-a-break menu, in this order.
/// </summary>
public enum BreakActivityCategory
{
    Study,
    Aurora,
}
