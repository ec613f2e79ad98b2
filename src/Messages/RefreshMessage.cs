/*
 * RefreshMessage carries no data; its type alone is what receivers react to.
 */
using Bang.Components;

namespace Road.Messages;

public readonly struct RefreshMessage : IMessage
{
}
