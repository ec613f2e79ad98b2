using Bang.Components;

namespace Road.Components;

/// <summary>
/// Opens on start.
/// </summary>
public readonly struct OpenOnStartComponent : IComponent { }
