using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks an interior area.
/// </summary>
public readonly struct InteriorComponent : IComponent { }
