using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks an npc that is waiting.
/// </summary>
public readonly struct IsNpcWaitingComponent : IComponent { }
