using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks a wet entity.
/// </summary>
public readonly struct WetModifierComponent : IComponent { }
