using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks an entity that was interacted with.
/// </summary>
public readonly struct WasInteractedComponent : IComponent { }
