using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks an entity getting sleepy.
/// </summary>
public readonly struct IsGettingSleepyComponent : IComponent { }
