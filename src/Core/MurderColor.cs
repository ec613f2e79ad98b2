namespace Road.Core;

/// <summary>
/// Indexes of <see cref="Palette.Colors"/> used as ints: Cyan is 76fff4 and Green 89ae80; Font is
/// the text colour the other computer windows draw their prompts with (PlaceholderText).
/// </summary>
public static class MurderColor
{
    public const int Font = (int)GamePalette.PlaceholderText;
    public const int Cyan = 7;
    public const int Green = 9;
}
