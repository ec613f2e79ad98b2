using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks a tv.
/// </summary>
public readonly struct TvComponent : IComponent { }
