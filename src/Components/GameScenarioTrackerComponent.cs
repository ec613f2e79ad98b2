using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks the game scenario tracker.
/// </summary>
public readonly struct GameScenarioTrackerComponent : IComponent { }
