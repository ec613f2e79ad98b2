using Bang.Components;

namespace Road.Components.Harvest;

/// <summary>
/// Marks a farm area.
/// </summary>
public readonly struct FarmAreaComponent : IComponent { }
