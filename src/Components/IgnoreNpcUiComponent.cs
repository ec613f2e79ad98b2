using Bang.Components;

namespace Road.Components;

/// <summary>
/// While present, the npc ui is not shown for this npc.
/// </summary>
public readonly struct IgnoreNpcUiComponent : IComponent { }
