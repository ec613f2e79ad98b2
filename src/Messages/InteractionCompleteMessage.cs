/*
 * Message closing an interaction, flagged with whether it was cancelled.
 */
using Bang.Components;

namespace Road.Messages;
public readonly struct InteractionCompleteMessage : IMessage
{
    public readonly bool Cancelled;

    public InteractionCompleteMessage(bool cancelled)
    {
        Cancelled = cancelled;
    }
}
