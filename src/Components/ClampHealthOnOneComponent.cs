using Bang.Components;

namespace Road.Components;

/// <summary>
/// Health never drops below one while present.
/// </summary>
public readonly struct ClampHealthOnOneComponent : IComponent { }
