using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks an enemy that does not respawn.
/// </summary>
public readonly struct DoNotRespawnComponent : IComponent { }
