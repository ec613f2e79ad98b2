using Bang.Components;

namespace Road.Components;

/// <summary>
/// Skips all talk.
/// </summary>
public readonly struct SkipAllTalkComponent : IComponent { }
