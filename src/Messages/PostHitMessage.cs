/*
 * Message carrying a hit counter and whether a combo connected, which default to 0 and false when
 * built without arguments.
 */
using Bang.Components;

namespace Road.Messages;

public readonly struct PostHitMessage : IMessage
{
    public readonly int Counter = 0;
    public readonly bool ComboConnected = false;

    public PostHitMessage()
    {
    }
    public PostHitMessage(int counter, bool comboConnected)
    {
        Counter = counter;
        ComboConnected = comboConnected;
    }
}
