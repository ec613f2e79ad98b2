using Bang.Components;

namespace Road.Components.Player;

/// <summary>
/// Hides the health by default.
/// </summary>
public readonly struct HideHealthByDefaultComponent : IComponent { }
