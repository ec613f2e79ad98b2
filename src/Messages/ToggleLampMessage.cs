/*
 * Message carrying a ToggleLampKind, which is Toggle when built with the parameterless
 * constructor.
 */
using Bang.Components;

namespace Road.Messages;

public readonly struct ToggleLampMessage : IMessage
{
    public readonly ToggleLampKind Kind;
    public ToggleLampMessage()
    {
        Kind = ToggleLampKind.Toggle;
    }
    public ToggleLampMessage(ToggleLampKind kind)
    {
        Kind = kind;
    }
}
