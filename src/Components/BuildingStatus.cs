/*
 * Five building states; Closed is zero, so it is the default.
 */
namespace Road.Components;

public enum BuildingStatus
{
    Closed,
    OpenSoon,
    Opened,
    ForceClosed,
    OutOfService,
}
