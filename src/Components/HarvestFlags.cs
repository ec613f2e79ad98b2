namespace Road.Components;

/// <summary>
/// Flags on bits 0 to 2; any mix is allowed.
/// </summary>
[Flags]
public enum HarvestFlags
{
    None = 0,

    /// <summary>
    /// This harvest will disable its solid when it's empty. This is only
    /// and will keep the solid even if the entity is grown.
    /// </summary>
    DisableSolidOnEmpty = 1 << 0,

    /// <summary>
    /// This harvest can be cut by a sword attack.
    /// </summary>
    CanBeCutByDamage = 1 << 1,


    /// <summary>
    /// If it's empty, on the next day it will destroy itself
    /// </summary>
    CanConstructionDestroyOnEmpty = 1 << 2,
}
