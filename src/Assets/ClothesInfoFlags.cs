/*
 * Bit flags for clothes: None is zero, DoNotAutomaticallyUnlock the lowest bit.
 */
namespace Road.Assets;

[Flags]
public enum ClothesInfoFlags
{
    None = 0,
    DoNotAutomaticallyUnlock = 1 << 0,
}
