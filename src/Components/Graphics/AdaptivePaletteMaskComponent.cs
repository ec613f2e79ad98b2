using Bang.Components;

namespace Road.Components.Graphics;

/// <summary>
/// Marks a mask for the adaptive palette.
/// </summary>
public readonly struct AdaptivePaletteMaskComponent : IComponent { }
