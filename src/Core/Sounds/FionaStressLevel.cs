/*
 * Stress levels; None, zero, is the default, followed by Boss, Scary and LowHealth.
 */
namespace Road.Core.Sounds;

public enum FionaStressLevel
{
    None,
    Boss,
    Scary,
    LowHealth
}
