using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks an entity that does not fade.
/// </summary>
public readonly struct DoNotFadeComponent : IComponent { }
