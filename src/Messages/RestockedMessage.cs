using Bang.Components;

/// <summary>
/// Sent when a shop has restocked; declared outside any namespace, as the generated code names it.
/// </summary>
public readonly struct RestockedMessage : IMessage
{
}
