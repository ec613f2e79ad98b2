using Bang.Components;

namespace Road.Messages;

/// <summary>
/// SkipMessage has no fields; sending it is the entire signal.
/// </summary>
public readonly struct SkipMessage : IMessage
{
}
