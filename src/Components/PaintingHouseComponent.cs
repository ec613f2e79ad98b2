using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks the house being painted.
/// </summary>
public readonly struct PaintingHouseComponent : IComponent { }
