/*
 * Building ids; None, zero, is the default, followed by seven buildings.
 */
namespace Road.Components.Objects;

public enum BuildingId
{
    None,
    Sellmart,
    Mugs,
    Server,
    Clinic,
    Garage,
    Pool,
    HotTub,
}
