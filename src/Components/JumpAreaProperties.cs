namespace Road.Components;

/// <summary>
/// None is 0, so a jump area is short by default.
/// </summary>
public enum JumpAreaProperties
{
    None = 0,

    /// <summary>
    /// Player will have more control on this jump.
    /// </summary>
    Long = 1 << 0,
}
