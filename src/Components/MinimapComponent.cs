/*
 * Holds a map icon for the minimap, None by default.
 */
using Bang.Components;
using Road.Core.Ui;

namespace Road.Components;

public readonly struct MinimapComponent : IComponent
{
    public readonly MapIcon Icon = MapIcon.None;

    public MinimapComponent() { }
}
