using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks a dirty entity.
/// </summary>
public readonly struct DirtyComponent : IComponent { }
