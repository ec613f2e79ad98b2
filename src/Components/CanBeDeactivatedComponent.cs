using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks an entity that may be deactivated.
/// </summary>
public readonly struct CanBeDeactivatedComponent : IComponent { }
