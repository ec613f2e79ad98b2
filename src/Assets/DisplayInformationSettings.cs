/*
 * Bit options for shown information: both flags can be set in one value.
 */
namespace Road.Assets;

[Flags]
public enum DisplayInformationSettings
{
    None = 0,
    HideInMenu = 1 << 0,
    HideAllUntilKnown = 1 << 1,
}
