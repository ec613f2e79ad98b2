namespace Road.Core;

/// <summary>
/// Indexes of <see cref="Palette.Colors"/>, cast to int by callers. DarkCharcoal is 2c2c4d, the
/// darkest entry short of pure black.
/// </summary>
public enum RoadColor
{
    DarkCharcoal = 1
}
