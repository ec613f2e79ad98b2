using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks the balloon of the fang ui.
/// </summary>
public readonly struct FangUiBalloonComponent : IComponent { }
