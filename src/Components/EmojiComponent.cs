/*
 * Pairs an emoji type with the time it started, both set once in the constructor.
 */
using Bang.Components;

namespace Road.Components;

public readonly struct EmojiComponent : IComponent
{
    public readonly EmojiType Emoji;
    public readonly float StartTime;
    public EmojiComponent(EmojiType emoji, float startTime)
    {
        Emoji = emoji;
        StartTime = startTime;
    }
}
