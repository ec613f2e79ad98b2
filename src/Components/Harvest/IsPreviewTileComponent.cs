using Bang.Components;

namespace Road.Components.Harvest;

/// <summary>
/// Marks a preview tile.
/// </summary>
public readonly struct IsPreviewTileComponent : IComponent { }
