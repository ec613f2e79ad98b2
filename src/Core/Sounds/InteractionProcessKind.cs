/*
 * Process kinds; Generic is zero, followed by Cooking and Trash.
 */
namespace Road.Core.Sounds;

public enum InteractionProcessKind
{
    Generic,
    Cooking,
    Trash
}
