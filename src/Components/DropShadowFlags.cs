namespace Road.Components;

/// <summary>
/// Only bit 0 is defined; None keeps the alpha check.
/// </summary>
[Flags]
public enum DropShadowFlags
{
    //DropShadowFlags? LOL.

    None = 0,

    /// <summary>
    /// Do not check for the alpha in the <see cref="PixelPerfect"/> calculation.
    /// </summary>
    IgnoreAlpha = 1,
}
