namespace Road.Components;

/// <summary>
/// None is 0, so by default matching keeps being checked.
/// </summary>
[Flags]
public enum AppearOnAreaFlags
{
    None = 0,

    /// <summary>
    /// Stops checking if there's a match after it happens once.
    /// </summary>
    OnlyOnce = 1 << 0,
}
