using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks a threat.
/// </summary>
public readonly struct ThreatComponent : IComponent { }
