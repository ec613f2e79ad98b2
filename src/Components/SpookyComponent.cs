using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks a spooky monster.
/// </summary>
public readonly struct SpookyComponent : IComponent { }
