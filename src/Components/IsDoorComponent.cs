using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks a door.
/// </summary>
public readonly struct IsDoorComponent : IComponent { }
