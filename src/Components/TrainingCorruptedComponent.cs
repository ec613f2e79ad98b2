using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks a corrupted training.
/// </summary>
public readonly struct TrainingCorruptedComponent : IComponent { }
