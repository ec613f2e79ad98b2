using Bang.Components;
using Murder.Core.Geometry;
namespace Road.Components;

public readonly struct PaletteMaskComponent : IComponent
{
    /// <summary>
    /// Decides whether an applied palette or rain mask reaches this entity.
    /// </summary>
    public enum PaletteMaskType
    {
        None,

        /// <summary>
        /// If there is a palette being.applied, this entity will receive it
        /// </summary>
        ApplyPalette,

        /// <summary>
        /// This entity will not receive any palette changes
        /// </summary>
        BlockPalette,

        /// <summary>
        /// Blocks the rain mask only.
        /// </summary>
        BlockRainMask,

        /// <summary>
        /// Blocks both palette changes and the rain mask.
        /// </summary>
        BlockPaletteAndRain,

    }


    public readonly PaletteMaskType MaskType = PaletteMaskType.None;

    public PaletteMaskComponent()
    {
    }
}
