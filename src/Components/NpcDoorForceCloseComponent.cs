using Bang.Components;

namespace Road.Components;

/// <summary>
/// Forces an npc door to close.
/// </summary>
public readonly struct NpcDoorForceCloseComponent : IComponent { }
