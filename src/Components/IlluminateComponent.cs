using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks an entity that illuminates.
/// </summary>
public readonly struct IlluminateComponent : IComponent { }
