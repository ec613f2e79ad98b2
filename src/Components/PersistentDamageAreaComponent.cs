using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks a persistent damage area.
/// </summary>
public readonly struct PersistentDamageAreaComponent : IComponent { }
