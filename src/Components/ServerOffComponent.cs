using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks a server that is off.
/// </summary>
public readonly struct ServerOffComponent : IComponent { }
