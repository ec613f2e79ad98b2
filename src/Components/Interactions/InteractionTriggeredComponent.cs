using Bang.Components;

namespace Road.Components.Interactions;

/// <summary>
/// Marks an interaction that was triggered.
/// </summary>
public readonly struct InteractionTriggeredComponent : IComponent { }
