using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks an entity being held.
/// </summary>
public readonly struct IsBeingHeldComponent : IComponent { }
