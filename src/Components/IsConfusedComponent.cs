using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks a confused entity.
/// </summary>
public readonly struct IsConfusedComponent : IComponent { }
