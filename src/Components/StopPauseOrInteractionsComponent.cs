using Bang.Components;

namespace Road.Components;

/// <summary>
/// Stops pausing or interacting.
/// </summary>
public readonly struct StopPauseOrInteractionsComponent : IComponent { }
