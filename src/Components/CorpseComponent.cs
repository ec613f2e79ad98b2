using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks a corpse.
/// </summary>
public readonly struct CorpseComponent : IComponent { }
