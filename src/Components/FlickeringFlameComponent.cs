using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks a flickering flame.
/// </summary>
public readonly struct FlickeringFlameComponent : IComponent { }
