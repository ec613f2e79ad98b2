using Bang.Components;

namespace Road.Components;

/// <summary>
/// Listens to message events by vertical position.
/// </summary>
public readonly struct ListenMessageEventsOnVerticalPositionComponent : IComponent { }
