using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks the beach vandalizing scene.
/// </summary>
public readonly struct BeachVandalizingComponent : IComponent { }
