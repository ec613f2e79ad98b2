using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks the tracker of what is being pressed.
/// </summary>
public readonly struct CurrentlyPressingTrackerComponent : IComponent { }
