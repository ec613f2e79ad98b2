using Bang.Components;

namespace Road.Components;

/// <summary>
/// Kills the entity when it dies.
/// </summary>
public readonly struct KillOnDeathComponent : IComponent { }
