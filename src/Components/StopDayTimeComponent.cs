using Bang.Components;

namespace Road.Components;

/// <summary>
/// Stops the day time.
/// </summary>
public readonly struct StopDayTimeComponent : IComponent { }
