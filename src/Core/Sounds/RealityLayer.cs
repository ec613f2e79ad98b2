/*
 * Reality layers; None, zero, is the default, followed by two Neverway layers.
 */
namespace Road.Core.Sounds;

public enum RealityLayer
{
    None, NeverwayWastes, NeverwayHunter
}
