namespace Road.Interactions;

/// <summary>
/// All is 0, so every item drops by default.
/// </summary>
public enum DropFromChestProperties
{
    All,
    OneRandom,
    /// <summary>
    /// Only the first rolled item drops, with the item found sound.
    /// </summary>
    ImportantItems,
    /// <summary>
    /// An item drops only if it never dropped before.
    /// </summary>
    DuplicatesForFirstTime,
}
