using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks a poison area.
/// </summary>
public readonly struct PoisonAreaComponent : IComponent { }
