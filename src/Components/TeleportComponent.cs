using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks a teleport.
/// </summary>
public readonly struct TeleportComponent : IComponent { }
