using Bang.Components;

namespace Road.Messages;

/// <summary>
/// Sent to a chest when it disappears after its items have popped out.
/// </summary>
public readonly struct ChestDisappearMessage : IMessage
{
}
