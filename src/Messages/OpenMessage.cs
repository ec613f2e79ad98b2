/*
 * OpenMessage holds no fields, so only its arrival carries meaning.
 */
using Bang.Components;

namespace Road.Messages;

public readonly struct OpenMessage : IMessage
{
}
