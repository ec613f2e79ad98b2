namespace Road.Interactions;

/// <summary>
/// None is 0, so a chest is not a sale by default.
/// </summary>
[Flags]
public enum InventoryChestFlags
{
    None = 0,
    /// <summary>
    /// Will consider if the item can be obtained in a normal manner.
    /// </summary>
    IsSale = 1 << 0,
}
