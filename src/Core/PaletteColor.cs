/*
 * Gives readable names to palette indexes as int constants. Several names share one index, so
 * changing one constant never moves the others that use the same value.
 */
namespace Road.Core;

/// <summary>
/// Names for the indexes of <see cref="Palette.Colors"/>.
/// </summary>
public static class PaletteColor
{
    public const int DarkBlue = 1;
    public const int DarkPurple = 2;
    public const int Purple = 3;
    public const int Lightest = 6;
    public const int DarkPurpleDark = 11;

    /// <summary>
    /// The interior names reuse the indexes above by role, so outline and background, for example,
    /// draw in the same colour.
    /// </summary>
    public const int InteriorOutline = 1;
    public const int InteriorBackground = 1;
    public const int InteriorHidden = 2;
    public const int InteriorDisabledField = 2;
    public const int InteriorDisabled = 3;
    public const int InteriorText = 6;
    public const int InteriorDaylight = 6;
    public const int InteriorNumber = 7;
}
