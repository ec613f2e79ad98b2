using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks the last area of a transition.
/// </summary>
public readonly struct TransitionLastAreaComponent : IComponent { }
