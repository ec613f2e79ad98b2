/*
 * Message with an ignore flag that is true when built with the parameterless constructor.
 */
using Bang.Components;

namespace Road.Messages;

public readonly struct IgnoreInputMessage : IMessage
{
    public readonly bool Ignore;
    public IgnoreInputMessage()
    {
        Ignore = true;
    }
    public IgnoreInputMessage(bool ignore)
    {
        Ignore = ignore;
    }
}
