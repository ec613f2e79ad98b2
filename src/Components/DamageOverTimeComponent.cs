using Bang.Components;

namespace Road.Components;

/// <summary>
/// Deals damage over time to what it touches.
/// </summary>
public readonly struct DamageOverTimeComponent : IComponent { }
