namespace Road.Services;

/// <summary>
/// The font indexes under the names the menus draw with; see <see cref="RoadFontsIndex"/>.
/// </summary>
public static class FontAsset
{
    public const int MiniMouse = RoadFontsIndex.PixelFont;
    public const int MiniMouseLarge = RoadFontsIndex.LargeFont;
    public const int Tiny5 = RoadFontsIndex.HdSmallFont;
}
