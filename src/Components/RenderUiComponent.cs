using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks an entity drawn as ui.
/// </summary>
public readonly struct RenderUiComponent : IComponent { }
