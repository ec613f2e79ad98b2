using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks the workbench notification tracker.
/// </summary>
public readonly struct WorkbenchNotificationTrackerComponent : IComponent { }
