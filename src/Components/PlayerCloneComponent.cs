using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks a clone of the player.
/// </summary>
public readonly struct PlayerCloneComponent : IComponent { }
