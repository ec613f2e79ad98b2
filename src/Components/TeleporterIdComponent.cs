/*
 * Names one MapPlaces value for a teleporter, World_Village unless the constructor supplies
 * another.
 */
using Bang.Components;
using Road.Core;

namespace Road.Components;

public readonly struct TeleporterIdComponent : IComponent
{
    public readonly MapPlaces Place = MapPlaces.World_Village; 

    public TeleporterIdComponent()
    {
    }

    public TeleporterIdComponent(MapPlaces place)
    {
        Place = place;
    }
}
