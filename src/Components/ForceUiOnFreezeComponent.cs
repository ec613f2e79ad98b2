using Bang.Components;

namespace Road.Components;

/// <summary>
/// Keeps the ui on while frozen.
/// </summary>
public readonly struct ForceUiOnFreezeComponent : IComponent { }
