namespace Road.Assets.Inventory;

/// <summary>
/// Flags sit on bits 0, 4, 8 and 12, leaving gaps for later flags between them.
/// </summary>
[Flags]
public enum ItemsInChestFlags
{
    None = 0,

    /// <summary>
    /// Only add this to the chest if the player has seen this id at least once. <see cref="Road.Core.Blackboards.PlayerItems.Seen"/>
    /// </summary>
    OnlyAfterSawOnce = 1 << 0,

    /// <summary>
    /// The chest will only have this item IF it was never picked up of the ground.
    /// </summary>
    OnlyIfNeverSeen = 1 << 4,

    /// <summary>
    /// This item will always spawn, even if the player collects it forever.
    /// </summary>
    DoNotRestock = 1 << 8,
    
    /// <summary>
    /// If this item was never bought, it'll spawn even if there's stuff with higher weights.
    /// </summary>
    PrioritizeIfNeverBought = 1 << 12,
}
