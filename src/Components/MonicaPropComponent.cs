using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks a prop of Monica.
/// </summary>
public readonly struct MonicaPropComponent : IComponent { }
