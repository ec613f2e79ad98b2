/*
 * Message with a Show flag that the parameterless constructor sets to true.
 */
using Bang.Components;

namespace Road.Messages;

public readonly struct ShowInfoMessage : IMessage
{
    public readonly bool Show;
    public ShowInfoMessage()
    {
        Show = true;
    }
    public ShowInfoMessage(bool show)
    {
        Show = show;
    }
}
