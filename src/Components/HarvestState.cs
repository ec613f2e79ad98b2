namespace Road.Components;


/// <summary>
/// Values are explicit, so reordering members here keeps them stable.
/// </summary>
public enum HarvestState : int
{
    /// <summary>
    /// This harvest did not initialized its state yet.
    /// </summary>
    NonInitialized = 0,

    /// <summary>
    /// No items to harvest.
    /// </summary>
    Empty = 1,

    /// <summary>
    /// Items to harvest.
    /// </summary>
    Full = 2,

    /// <summary>
    /// Has items to harvest, but the seasons don't allow it.
    /// </summary>
    OutOfSeason = 3,

    /// <summary>
    /// This entity shouldn't be disabled. Idk why.
    /// </summary>
    Hidden = 4,
}
