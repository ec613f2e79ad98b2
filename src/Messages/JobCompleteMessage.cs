/*
 * Message carrying a target guid, which defaults to the empty guid.
 */
using Bang.Components;

namespace Road.Messages;

public readonly struct JobCompleteMessage : IMessage
{
    public readonly Guid TargetGuid = default;

    public JobCompleteMessage(Guid targetGuid)
    {
        TargetGuid = targetGuid;
    }
}
