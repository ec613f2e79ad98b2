using Murder.Core.Physics;

namespace Road.Core;

public class CollisionLayers : CollisionLayersBase
{
    /// <summary>
    /// Bits 9 and up, presumably clear of the base layers; each layer must be its own bit so masks
    /// combine.
    /// </summary>
    public const int INTERIOR = 1 << 9;
    public const int ENEMIES = 1 << 10;
    public const int NPC = 1 << 11;
    public const int WATER = 1 << 12;

    public const int BLOCK_ALERT = 1 << 13;

    /// <summary>
    /// Colliders that the player can interact with, such as harvest prompts.
    /// </summary>
    public const int INTERACTIVE = 1 << 14;
}
