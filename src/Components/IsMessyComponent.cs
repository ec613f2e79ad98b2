using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks a messy entity.
/// </summary>
public readonly struct IsMessyComponent : IComponent { }
