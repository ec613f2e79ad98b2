/*
 * Floor kinds numbered in order from Default, zero, to Ladder, 27; Deprecated2 holds 24, and
 * removing it would shift SuperBlood, Corn and Ladder down by one.
 */
namespace Road.Core;

public enum FloorKind
{
    Default,
    Grass,
    TallGrass,
    Wood,
    IndoorFloor,
    OutdoorPath,
    OutdoorDirt,
    Sand,
    DirtFloor,
    Water,
    DeepWater,
    MetalFloor,
    IndoorBathroom,
    IndoorKitchen,
    IndoorCarpet,
    IndoorWood,
    IndoorBalcony,
    Subway,
    Virtual,
    Snow,
    Blood,
    Belly,
    Tongue,
    ShallowWater,
    Deprecated2,
    SuperBlood,
    Corn,
    Ladder,
}
