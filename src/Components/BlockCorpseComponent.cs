using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks an entity whose corpse drop is watched by the corpse system.
/// </summary>
public readonly struct BlockCorpseComponent : IComponent { }
