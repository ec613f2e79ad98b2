/*
 * Map places prefixed by their area; Total is 7, the count of places before it.
 */
namespace Road.Core;

public enum MapPlaces
{
    World_Lagoon,
    World_Village,
    World_Downtown,
    World_Mines,
    World_Forest,
    World_Dungeon,


    Neverway_Mugs,

    Total,
}
