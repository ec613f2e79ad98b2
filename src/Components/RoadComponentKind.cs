namespace Road.Components;

/// <summary>
/// None is 0, so no movement kind is used by default.
/// </summary>
public enum RoadComponentKind
{
    None,

    /// <summary>
    /// Just create an entity at the target position.
    /// </summary>
    FreeMovement
}
