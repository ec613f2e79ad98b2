namespace Road.Assets;

/// <summary>
/// The place where the player takes a break, which decides the activities offered.
/// </summary>
public enum BreakActivityLocationId
{
    Generic,
    MealTable,
    Porch,
    Bookshop,
    Aurora,
}
