using Murder;
using Murder.Core.Graphics;

namespace Road.Services;

/// <summary>
/// The fonts the game's menus measure with, by their size; see <see cref="RoadFontsIndex"/>.
/// </summary>
public static class GameFonts
{
    public static PixelFont MediumFont => Game.Data.GetFont(RoadFontsIndex.PixelFont);
}
