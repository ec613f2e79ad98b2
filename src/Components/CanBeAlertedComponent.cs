using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks an entity that reacts to alerts and nearby explosions.
/// </summary>
public readonly struct CanBeAlertedComponent : IComponent { }
