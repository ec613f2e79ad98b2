namespace Road.Core.Inventory;

/// <summary>
/// Flags on bits 0 to 2; they can be combined.
/// </summary>
[Flags]
public enum ItemFlags
{
    None = 0,

    /// <summary>
    /// When the player is wearing this item, and it's from the tiers of 
    /// Common, Uncommon, do not allow the player to drop.
    /// </summary>
    DoNotAllowDrop = 1 << 0,

    /// <summary>
    /// Never be allowed to try to move this to the chest.
    /// </summary>
    DoNotAllowMoveToChest = 1 << 1,

    DoNotNotify = 1 << 2,
}
