using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks an overridden interaction.
/// </summary>
public readonly struct OverrideInteractionComponent : IComponent { }
