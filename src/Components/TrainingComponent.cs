using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks a training.
/// </summary>
public readonly struct TrainingComponent : IComponent { }
