using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks an entity playing ambience.
/// </summary>
public readonly struct IsPlayingAmbienceComponent : IComponent { }
