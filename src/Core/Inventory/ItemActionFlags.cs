namespace Road.Core.Inventory;
/// <summary>
/// Determines how the inventory will remove the item form the chests.
/// </summary>
[Flags]
public enum ItemActionFlags
{
    /// <summary>
    /// Consume is bit 0 and DelayEffects is bit 4; both can be set.
    /// </summary>
    None = 0,

    /// <summary>
    /// Use the item will decrement the item in 1 in the chest.
    /// </summary>
    Consume = 1,

    /// <summary>
    /// Use the item will enqueue a router, delaying the effect for x seconds.
    /// </summary>
    DelayEffects = 1 << 4,
}
