using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks the npc routine manager.
/// </summary>
public readonly struct RoutineManagerComponent : IComponent { }
