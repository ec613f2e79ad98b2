/*
 * Measures text in the game's fonts, looked up by numeric index through Game.Data, and checks
 * strings for characters the font service rejects.
 */
using Bang.Components;
using Bang.Entities;
using Murder;
using Murder.Components;
using Murder.Components.Graphics;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Serialization;
using Murder.Services;
using Murder.Utilities;
using Vector2 = System.Numerics.Vector2;

namespace Road.Services;

public static class RoadFontServices
{
    /// <summary>
    /// Measures the text as processed by TextDataServices for that font, not the raw string.
    /// </summary>
    public static float GetLineWidth(this RoadFonts font, string text) => Game.Data.GetFont((int)font).GetLineWidth(TextDataServices.GetOrCreateText((int)font, text).Text);
    /// <summary>
    /// The enum value is used directly as the font index.
    /// </summary>
    public static int GetFontHeight(this RoadFonts font, bool cultureInvariant = false) => GetFontHeight((int)font, cultureInvariant);
    public static int GetFontHeight(int font, bool cultureInvariant = false) => Game.Data.GetFont(font, cultureInvariant).LineHeight;

    /// <summary>
    /// Stops at the first rejected character; an empty string returns false.
    /// </summary>
    public static bool HasAnyInvalidCharacter(string text)
    {
        for (int i = 0; i < text.Length; i++)
        {
            if (!MurderFontServices.IsValidCharacter(text[i]))
            {
                return true;
            }
        }
        return false;
    }
}
