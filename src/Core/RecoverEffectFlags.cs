/*
 * Values in flag style without the Flags attribute; PlaySounds is one and None is zero.
 */
namespace Road.Core;

public enum RecoverEffectFlags
{
    None = 0,
    PlaySounds = 1 << 0,
}
