using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks an npc that reacts when messed with.
/// </summary>
public readonly struct NpcReactWhenMessedTagComponent : IComponent { }
