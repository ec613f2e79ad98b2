/*
 * Emote kinds numbered 1 to 3, so the default zero names no member.
 */
namespace Road.Interactions;

public enum EmoteKind
{
    Gloom = 1,
    Drop = 2,
    Startled = 3,
}
