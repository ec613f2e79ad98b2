/*
 * Bit flags on bits 0 and 1; both set together equal 3.
 */
namespace Road.Components.Interactions;

[Flags]
public enum InteractOnDamageProperties
{
    None = 0,
    InteractOnDamageZero = 1 << 0,
    OnlyFromPlayer = 1 << 1,
}
