/*
 * Music scenarios; Boat is zero, followed by PreGate and Village.
 */
namespace Road.Core.Sounds;

public enum MusicScenario
{
    Boat,
    PreGate,
    Village
}
