using Bang.Components;

namespace Road.Components;

/// <summary>
/// Keeps the player in combat mode.
/// </summary>
public readonly struct ForceAlwaysCombatComponent : IComponent { }
