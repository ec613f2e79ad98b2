/*
 * PauseMessage has no fields; sending it is the entire signal.
 */
using Bang.Components;

namespace Road.Messages;

public readonly struct PauseMessage : IMessage
{
}
