/*
 * Bit flags on bits 0 and 4, so IgnoreFace and Loop together equal 17.
 */
namespace Road.Assets;
[Flags]
public enum PlayerAnimationInfoFlags {
    None = 0,
    IgnoreFace = 1 << 0,
    Loop = 1 << 4,
}
