using Bang.Components;

namespace Road.Components.Harvest;

/// <summary>
/// Marks a building spot as blocked.
/// </summary>
public readonly struct IsBuildingBlockedComponent : IComponent { }
