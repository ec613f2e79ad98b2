/*
 * Message holding a single appear flag passed through its constructor.
 */
using Bang.Components;

namespace Road.Messages;

public readonly struct AppearBalloonMessage : IMessage
{
    public readonly bool Appear;

    public AppearBalloonMessage(bool appear)
    {
        Appear = appear;
    }
}
