using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks an entity with a shield.
/// </summary>
public readonly struct ShieldComponent : IComponent { }
