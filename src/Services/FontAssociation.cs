using Murder;
using Murder.Core.Graphics;

namespace Road.Services;

/// <summary>
/// The font each kind of writing is drawn with.
/// </summary>
public static class FontAssociation
{
    /// <summary>
    /// Body text, as in text boxes and input fields.
    /// </summary>
    public const int Text = RoadFontsIndex.PixelFont;

    /// <summary>
    /// Drops characters from the end of <paramref name="text"/> until it is no wider than
    /// <paramref name="width"/> pixels in the <see cref="Text"/> font. Returns whether it dropped any.
    /// </summary>
    public static bool FitToWidth(ref this ReadOnlySpan<char> text, int width)
    {
        PixelFont font = Game.Data.GetFont(Text);

        bool trimmed = false;
        while (text.Length > 0 && font.GetLineWidth(text.ToString()) > width)
        {
            text = text[..^1];
            trimmed = true;
        }

        return trimmed;
    }
}
