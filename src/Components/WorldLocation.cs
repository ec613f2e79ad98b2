/*
 * World locations; None, zero, is the default, followed by Sellmart and Medic.
 */
namespace Road.Components;

public enum WorldLocation
{
    None,
    Sellmart,
    Medic,
}
