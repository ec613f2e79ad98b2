/*
 * Message carrying an id; the parameterless constructor leaves it at -1.
 */
using Bang.Components;

namespace Road.Messages;

public readonly struct AdvanceMessage : IMessage
{
    public readonly int Id = -1;

    public AdvanceMessage()
    {
    }
    public AdvanceMessage(int id)
    {
        Id = id;
    }
}
