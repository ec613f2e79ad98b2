using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks an interaction that was consumed.
/// </summary>
public readonly struct InteractionConsumedComponent : IComponent { }
