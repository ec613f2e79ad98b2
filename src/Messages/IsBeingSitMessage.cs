/*
 * Message with an IsSit flag, true under the parameterless constructor and otherwise set
 * explicitly.
 */
using Bang.Components;

namespace Road.Messages;
public readonly struct IsBeingSitMessage : IMessage
{
    public readonly bool IsSit;

    public IsBeingSitMessage()
    {
        IsSit = true;
    }
    public IsBeingSitMessage(bool isSit)
    {
        IsSit = isSit;
    }
}
