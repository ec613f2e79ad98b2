using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks an npc that can not be stopped.
/// </summary>
public readonly struct NpcUnstoppableComponent : IComponent { }
