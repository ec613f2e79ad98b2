using Bang.Components;

namespace Road.Components;

/// <summary>
/// While present, the pause ui is not shown.
/// </summary>
public readonly struct DoNotShowPauseUiComponent : IComponent { }
