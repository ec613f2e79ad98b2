using Bang.Components;

namespace Road.Components.Pinball;

/// <summary>
/// Marks the pinball player.
/// </summary>
public readonly struct PinballPlayerComponent : IComponent { }
