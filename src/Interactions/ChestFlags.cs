namespace Road.Interactions;

/// <summary>
/// Flags on bits 0, 1, 4 and 8; they can be combined.
/// </summary>
[Flags]
public enum ChestFlags
{
    None = 0,

    IsStealing = 1,

    /// <summary>
    /// Tells the camera the stealing should start on a side.
    /// </summary>
    StartOnRight = 1 << 1,

    IsGross = 1 << 4,

    IsCurious = 1 << 8,
}
