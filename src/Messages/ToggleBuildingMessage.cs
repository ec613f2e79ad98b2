/*
 * Message with an Open flag, true when built with the parameterless constructor.
 */
using Bang.Components;

namespace Road.Messages;

public readonly struct ToggleBuildingMessage : IMessage
{
    public readonly bool Open;
    public ToggleBuildingMessage()
    {
        Open = true;
    }
    public ToggleBuildingMessage(bool open)
    {
        Open = open;
    }
}
