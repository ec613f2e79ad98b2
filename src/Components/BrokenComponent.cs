using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks an object as broken.
/// </summary>
public readonly struct BrokenComponent : IComponent { }
