using Bang.Components;

namespace Road.Components;

/// <summary>
/// Shows the end of day summary.
/// </summary>
public readonly struct ShowEndOfDaySummaryComponent : IComponent { }
