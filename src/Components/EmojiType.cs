/*
 * Emoji kinds; Exclamation is zero, so it is the default value.
 */
namespace Road.Components;

public enum EmojiType
{
    Exclamation, Confused, Laugh,
}
