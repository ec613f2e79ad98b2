/*
 * Bit flags on bits 0 and 4; In and Out together equal 17.
 */
namespace Road.Components;

[Flags]
public enum TweenType
{
    None = 0,
    In = 1 << 0,
    Out = 1 << 4,
}
