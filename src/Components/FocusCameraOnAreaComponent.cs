using Bang.Components;

namespace Road.Components;

/// <summary>
/// Focuses the camera on this area.
/// </summary>
public readonly struct FocusCameraOnAreaComponent : IComponent { }
