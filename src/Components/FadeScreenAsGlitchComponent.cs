using Bang.Components;

namespace Road.Components;

/// <summary>
/// Fades the screen as a glitch.
/// </summary>
public readonly struct FadeScreenAsGlitchComponent : IComponent { }
