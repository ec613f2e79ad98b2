/*
 * Hidden from the editor; records the day time at which the wet state was placed.
 */
using Bang.Components;
using Murder.Attributes;
using Road.Core;

namespace Road.Components.Harvest;

[HideInEditor]
public readonly struct WetComponent : IComponent
{
    public readonly DayTime PlacedTime;

    public WetComponent(DayTime placedTime)
    {
        PlacedTime = placedTime;
    }
}
