using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks an npc that is busy and can not be talked to.
/// </summary>
public readonly struct BusyComponent : IComponent { }
