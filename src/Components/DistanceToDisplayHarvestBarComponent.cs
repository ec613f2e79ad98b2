/*
 * Holds one distance multiplier for showing the harvest bar, 3 when built with new().
 */
using Bang.Components;
using Murder.Attributes;

namespace Road.Components;

public readonly struct DistanceToDisplayHarvestBarComponent : IComponent
{
    [Tooltip("Distance in units of grid")]
    public readonly float Multiplier = 3f;

    public DistanceToDisplayHarvestBarComponent()
    {
    }
}
