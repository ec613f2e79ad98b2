using Bang.Components;

namespace Road.Components.Damage;

/// <summary>
/// Marks an entity that can be cut.
/// </summary>
public readonly struct CanBeCutComponent : IComponent { }
