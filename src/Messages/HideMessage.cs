/*
 * Message carrying a duration in seconds; the parameterless constructor uses 0.1 seconds, the
 * other takes it explicitly.
 */
using Bang.Components;

namespace Road.Messages;
public readonly struct HideMessage : IMessage
{
    public readonly float Duration;

    public HideMessage()
    {
        Duration = 0.1f;
    }

    /// <param name="duration"> Duration in seconds</param>
    public HideMessage(float duration)
    {
        Duration = duration;
    }
}
