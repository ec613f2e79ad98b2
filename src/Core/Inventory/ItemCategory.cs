namespace Road.Core.Inventory;

/// <summary>
/// None is 0, so a default item has no category.
/// </summary>
public enum ItemCategory
{
    None,

    /// <summary>
    /// A resource item is required to build something.
    /// </summary>
    Resource,

    /// <summary>
    /// Something to be worn in one of these slots:
    /// Armour, LeftHand, RightHand.
    /// </summary>
    Equipment
}
