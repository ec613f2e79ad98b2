using Bang.Components;

namespace Road.Components.Ui;

/// <summary>
/// Hides the hud.
/// </summary>
public readonly struct HideHudComponent : IComponent { }
