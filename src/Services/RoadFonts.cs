/*
 * Font ids as the [Font]-tagged RoadFonts enum; RoadFontsIndex repeats each value as an int
 * constant, so changing a value means changing both.
 */
using Murder.Utilities.Attributes;

namespace Road.Services;

[Font]
public enum RoadFonts
{
    TitleFont = 0,
    WeirdFont = 1,
    AggressiveFont = 2,
    HdSmallFont = 3,
    // Following are fonts with a specific language.
    JaPixelFont = 6,
    JaLargeFont = 7,
    ZhSmallFont = 8,
    ZhLargeFont = 9,
    ZhPixelFont = 10,

    PixelFont = 11,
    LargeFont = 12
}

public static class RoadFontsIndex
{
    /// <summary>
    /// Each constant must equal the RoadFonts member of the same name.
    /// </summary>
    public const int PixelFont = 11;
    public const int LargeFont = 12;
    public const int TitleFont = 0;
    public const int WeirdFont = 1;
    public const int AggressiveFont = 2;
    public const int HdSmallFont = 3;
    public const int JaPixelFont = 6;
    public const int JaLargeFont = 7;
    public const int ZhSmallFont = 8;
    public const int ZhLargeFont = 9;
    public const int ZhPixelFont = 10;
}
