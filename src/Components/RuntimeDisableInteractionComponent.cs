using Bang.Components;

namespace Road.Components;

/// <summary>
/// Disables the interaction at runtime.
/// </summary>
public readonly struct RuntimeDisableInteractionComponent : IComponent { }
