/*
 * Hidden-from-editor tag that stores the day a plant tile was placed, set through its constructor.
 */
using System.Collections.Immutable;
using Bang.Components;
using Murder.Attributes;
using Murder.Utilities.Attributes;

namespace Road.Components;

[HideInEditor]
public readonly struct IsPlantTileComponent : IComponent
{
    public readonly int PlacedDay;
    public IsPlantTileComponent(int placedDay)
    {
        PlacedDay = placedDay;
    }
}
