using Bang.Components;

namespace Road.Components;

/// <summary>
/// Skips drawing the cinematic border.
/// </summary>
public readonly struct SkipDrawingCinematicBorderComponent : IComponent { }
