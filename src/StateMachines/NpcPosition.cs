/*
 * Read-only pair of an [Anchor]-tagged anchor name and a FacingComponent for placing an NPC.
 */
using Murder.Components;
using Murder.Utilities.Attributes;

namespace Road.StateMachines;

public readonly struct NpcPosition
{
    [Anchor]
    public readonly string Anchor;

    public readonly FacingComponent Facing;
}
