/*
 * Map areas; World is zero and Neverway is one.
 */
namespace Road.Core;

public enum MapAreas
{
    World,
    Neverway,
}
