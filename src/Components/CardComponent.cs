using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks the one card entity of a world; mortgage score feedback is spawned at its position.
/// </summary>
[Unique]
public readonly struct CardComponent : IComponent { }
