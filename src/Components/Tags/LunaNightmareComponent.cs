using Bang.Components;

namespace Road.Components.Tags;

/// <summary>
/// Marks the nightmare of Luna.
/// </summary>
public readonly struct LunaNightmareComponent : IComponent { }
