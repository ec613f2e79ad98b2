using Bang.Components;

namespace Road.Components;

/// <summary>
/// Receives the time slot change messages.
/// </summary>
public readonly struct TimeSlotChangeTrackerComponent : IComponent { }
