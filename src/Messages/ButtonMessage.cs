/*
 * Data-free message whose only constructor is an empty parameterless one.
 */
using Bang.Components;

namespace Road.Messages;

public readonly struct ButtonMessage :IMessage
{
    public ButtonMessage()
    {
    }
}
