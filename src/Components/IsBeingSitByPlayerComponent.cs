using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks a seat the player sits on.
/// </summary>
public readonly struct IsBeingSitByPlayerComponent : IComponent { }
