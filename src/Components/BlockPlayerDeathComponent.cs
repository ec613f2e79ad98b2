using Bang.Components;

namespace Road.Components;

/// <summary>
/// While present, the player can not die.
/// </summary>
public readonly struct BlockPlayerDeathComponent : IComponent { }
