using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks the bed of Fiona.
/// </summary>
public readonly struct FionaBedComponent : IComponent { }
