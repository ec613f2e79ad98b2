/*
 * Chair settings: the facing used when sitting, Down by default, plus flag sets of directions
 * allowed for entering and for leaving, whose defaults are written as raw DirectionFlags values.
 */
using Bang.Components;
using Murder.Attributes;
using Murder.Helpers;

namespace Road.Components;

public readonly struct SitDownComponent : IComponent
{
    [Tooltip("Direction to sit on the chair")]
    public readonly Direction SitDownFacing = Direction.Down;

    [Tooltip("Other directions that are valid for sitting at the chair")]
    public readonly DirectionFlags SupportedEnterDirections = (DirectionFlags)4096;

    [Tooltip("Other directions that are valid for getting out of the chair")]
    public readonly DirectionFlags SupportedExitDirections = (DirectionFlags)16;

    public SitDownComponent() { }
}
