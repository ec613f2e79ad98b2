/*
 * Message carrying one integer id set by its only constructor.
 */
using Bang.Components;

namespace Road.Messages.Puzzle;

public readonly struct TriggeredMessage : IMessage
{
    public readonly int Id;
    public TriggeredMessage(int id)
    {
        Id = id;
    }
}
