/*
 * Bit options for buff notifications: None is zero, each other value one bit.
 */
namespace Road.Assets;

[Flags]
public enum BuffSettings
{
    None = 0,
    AlwaysNotify = 1 << 0,
    DoNotNotify = 1 << 1,
}
