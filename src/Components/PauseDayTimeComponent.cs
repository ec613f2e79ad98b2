using Bang.Components;

namespace Road.Components;

/// <summary>
/// Pauses the day time.
/// </summary>
public readonly struct PauseDayTimeComponent : IComponent { }
