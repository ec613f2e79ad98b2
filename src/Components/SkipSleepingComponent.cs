using Bang.Components;

namespace Road.Components;

/// <summary>
/// Skips sleeping.
/// </summary>
public readonly struct SkipSleepingComponent : IComponent { }
