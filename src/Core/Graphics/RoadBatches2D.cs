using Microsoft.Xna.Framework.Graphics;
using Murder;
using Murder.Core.Graphics;

namespace Road.Core.Graphics;

/// <summary>
/// When you need more than Light, Reflection, and Reflected effects in the game.
/// </summary>
/// <remarks>
/// This is just a pure extension to Murder's Batches2D, so if things are meant to be
/// removed, they have to be separated into methods.
/// This handles only Unscaled Batches 2D items.
/// </remarks>
class RoadBatches2D : Murder.Core.Graphics.Batches2D
{
    // Technically ids 0 to LightBatchId are used in Murder already with Low, Medium, and High
    public const int LightBatchId = 2;
    /// <summary>
    /// Ids 0 to LightBatchId are already used by Murder, so custom batches start above it; each id
    /// here must stay unique.
    /// </summary>
    public const int ReflectionAreaBatchId = 4;
    public const int ReflectedBatchId = 5;
    /// <summary>
    /// Batch ids are grouped in ranges: effects below FinalBatchId, UI and masks in the twenties,
    /// silhouette and rain in the thirties.
    /// </summary>
    public const int FinalBatchId = 10;
    public const int HdUiBatch = 21;
    public const int PaletteMaskBatch = 22;
    public const int Silhouette = 30;
    public const int RainMaskBatchId = 31;


    public RoadBatches2D()
    {
    }
}
