namespace Road.Components.Blueprints;

/// <summary>
/// Flags on bits 0 and 1; both can be set.
/// </summary>
[Flags]
public enum BlueprintAreaFlags
{
    None = 0,

    /// <summary>
    /// Grid cell size will be ignored when creating an entity of this asset.
    /// </summary>
    DoNotSnapToGrid = 1 << 0,

    /// <summary>
    /// This blueprint area will not display the area on the debugger. Might be usefull if it's a big area.
    /// </summary>
    DoNotDrawArea = 1 << 1,
}
