/*
 * Empty marker message implementing IMessage; it carries no fields, only its type.
 */
using Bang.Components;

namespace Road.Messages;

public readonly struct AttemptedToAttackMessage : IMessage
{
}
