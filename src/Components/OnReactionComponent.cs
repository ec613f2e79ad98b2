using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks an npc that is reacting.
/// </summary>
public readonly struct OnReactionComponent : IComponent { }
