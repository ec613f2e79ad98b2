using Bang.Components;

namespace Road.Components;

/// <summary>
/// Skips drawing the bar of this entity.
/// </summary>
public readonly struct IgnoreBarRenderingComponent : IComponent { }
