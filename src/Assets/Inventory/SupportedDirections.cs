namespace Road.Assets.Inventory;

/// <summary>
/// Directions supported on an entity.
/// </summary>
public enum SupportedDirections
{
    /// <summary>
    /// Supports all directions: up/down/left/right/bottomright/bottomleft/topright/topleft
    /// </summary>
    EightDirections,
    /// <summary>
    /// Supports only up/down/left/right
    /// </summary>
    FourDirections,
    /// <summary>
    /// Supports only left/right
    /// </summary>
    HorizontalDirections,
    /// <summary>
    /// Supports only up/down
    /// </summary>
    VerticalDirections,
}
