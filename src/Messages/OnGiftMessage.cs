/*
 * Message carrying an item guid, left empty by the parameterless constructor.
 */
using Bang.Components;

namespace Road.Messages;

public readonly struct OnGiftMessage : IMessage
{
    public readonly Guid Item = Guid.Empty;
    public OnGiftMessage()
    {
    }
    public OnGiftMessage(Guid item)
    {
        Item = item;

    }
}
