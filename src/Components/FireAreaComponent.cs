using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks an area on fire.
/// </summary>
public readonly struct FireAreaComponent : IComponent { }
