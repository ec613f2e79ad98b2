/*
 * Runtime-only message carrying a Receiver entity, which its single constructor sets from its
 * argument.
 */
using Bang.Components;
using Bang.Entities;
using Murder.Utilities.Attributes;

namespace Road.Messages;

[RuntimeOnly]
public readonly struct DelayMessage: IMessage
{
    public readonly Entity Receiver;
    public DelayMessage(Entity receiver)
    {
        Receiver = receiver;
    }
}
