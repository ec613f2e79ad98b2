/*
 * Generic NPC ids; None, zero, is the default, followed by four ids numbered 1 to 4.
 */
namespace Road.Components;

public enum GenericNpcId
{
    None,
    Sheep,
    Clay,
    MugsVendor,
    CornVendor,
}
