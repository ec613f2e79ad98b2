/*
 * Message carrying a single string tag set by its constructor.
 */
using Bang.Components;

namespace Road.Messages.Puzzle;

public readonly struct StoryTagMessage : IMessage
{
    public readonly string Tag;
    public StoryTagMessage(string tag)
    {
        Tag = tag;
    }
}
