using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks a door used by npcs.
/// </summary>
public readonly struct NpcDoorComponent : IComponent { }
