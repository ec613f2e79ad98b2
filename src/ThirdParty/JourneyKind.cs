/*
 * Kinds of journey event, numbered from 1: Position at 1 up to Respawned at 8.
 */
namespace Road.ThirdParty;

public enum JourneyKind
{
    Position = 1,
    Interaction,
    Harvest,
    Death,
    Kill,
    Learn,
    Talk,
    Respawned,
}
