/*
 * Line reaction kinds; None, zero, is the default, followed by three reactions.
 */
namespace Road.Components;

public enum LineReactionKind
{
    None,
    Trickster,
    Charm,
    NpcCharm,
}
