namespace Road.Core;

/// <summary>
/// Names for the indexes of <see cref="Palette.Colors"/>, cast to int by callers.
/// </summary>
public enum GamePalette
{
    Black = 0,
    Deep = 1,
    PlaceholderText = 3,
    PrincipalColor = 4,
    Pink = 5,
    Cream = 6,
    White = 6,
}
