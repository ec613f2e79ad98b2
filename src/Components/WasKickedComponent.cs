using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks an entity that was kicked.
/// </summary>
public readonly struct WasKickedComponent : IComponent { }
