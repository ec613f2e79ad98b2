using Bang.Components;

namespace Road.Components;

/// <summary>
/// Defers the damage check of a damage dealer by a frame.
/// </summary>
public readonly struct DelayedDamageCheckComponent : IComponent { }
