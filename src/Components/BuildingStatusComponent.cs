using Bang.Components;

namespace Road.Components;

/// <summary>
/// If this component is present, it means the building is using custom logic for when it's open and closed.
/// </summary>
/// Any entity, such as a door or exit, may check this component in order to determine whether the building should be open or closed.
public readonly struct BuildingStatusComponent : IComponent
{
    /// <summary>
    /// Defaults to Closed, so a building with this component stays shut until another status is
    /// set.
    /// </summary>
    public readonly BuildingStatus Status = BuildingStatus.Closed;
    public BuildingStatusComponent()
    { }
    /// <summary>
    /// Used when the building's logic sets its state explicitly.
    /// </summary>
    public BuildingStatusComponent(BuildingStatus status)
    {
        Status = status;
    }
}
