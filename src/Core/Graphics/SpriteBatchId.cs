namespace Road.Core;

/// <summary>
/// Sprite batches of the game's effects, on top of the ids in <see cref="Road.Core.Graphics.RoadBatches2D"/>.
/// Each id here must stay unique among them.
/// </summary>
public static class SpriteBatchId
{
    /// <summary>Effects drawn under the player, like the sword swipe.</summary>
    public const int BelowPlayer = 11;
    /// <summary>The sword's bands.</summary>
    public const int Bands = 12;
    /// <summary>The fourth layer of effects.</summary>
    public const int VfxFourth = 13;
}
