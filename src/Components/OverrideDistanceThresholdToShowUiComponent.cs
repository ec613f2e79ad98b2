/*
 * Overrides the distance at which UI is shown. The default is three grid cells, computed as
 * Grid.CellSize * 3.
 */
using Bang.Components;
using Murder.Core;

namespace Road.Components;

public readonly struct OverrideDistanceThresholdToShowUiComponent : IComponent
{
    public readonly int Distance = Grid.CellSize * 3;
    public OverrideDistanceThresholdToShowUiComponent()
    { }
    public OverrideDistanceThresholdToShowUiComponent(int distance)
    {
        Distance = distance;
    }
}
