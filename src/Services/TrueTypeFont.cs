namespace Road.Services;

/// <summary>
/// The vector fonts that <see cref="RoadGame.GetLocalizedFont"/> swaps per language. They share
/// one index space with <see cref="RoadFonts"/>, so they are numbered after its last value.
/// </summary>
public enum TrueTypeFont
{
    Normal = 13,
    NovelPanelItalic = 14,
    NovelPanelSecondary = 15,
    NovelLatinEs = 16,
    NovelLatinEsItalic = 17,
    NovelCjk = 18,
    NovelCjkItalic = 19,
    NovelCjkSecondary = 20
}
