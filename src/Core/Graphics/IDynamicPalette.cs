/*
 * Palette interface giving an indexed lerped color, a settable delta and a color count, alongside
 * the PaletteTarget enum.
 */
using Murder.Core.Graphics;

namespace Road.Core.Graphics;

public interface IDynamicPalette
{
    Color GetLerpedColor(int index);
    void SetDelta(float delta);
    int ColorCount { get; }
}

public enum PaletteTarget
{
    None,
    Main,
    Mask,
}
