/*
 * Message carrying an NpcId, which stays NpcId.None when built with the parameterless constructor.
 */
using Bang.Components;
using Road.Core;

namespace Road.Messages;


public readonly struct OnNpcFinishedEarlyMessage : IMessage
{
    public readonly NpcId Id = NpcId.None;
    public OnNpcFinishedEarlyMessage()
    {
    }
    public OnNpcFinishedEarlyMessage(NpcId id)
    {
        Id = id;
    }
}
