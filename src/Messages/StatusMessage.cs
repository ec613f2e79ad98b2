/*
 * Message carrying a single integer status, zero unless set explicitly.
 */
using Bang.Components;

namespace Road.Messages;

public readonly struct StatusMessage : IMessage
{
    public readonly int Status = 0;
    public StatusMessage(int status)
    {
        Status = status;
    }
}
