/*
 * Message recording one damage event: the source id and position, the damaged entity's id and the
 * DamageInfo, each stored as passed to the constructor.
 */
using Bang.Components;
using Road.Core;
using System.Numerics;

namespace Road.Messages;
public readonly struct DamageReceivedMessage : IMessage
{
    public readonly int FromId;
    public readonly int DamagedEntityId;
    public readonly Vector2 FromPosition;
    public readonly DamageInfo Info;

    public DamageReceivedMessage(int fromId, int damagedEntityId, Vector2 fromPosition, DamageInfo info)
    {
        FromId = fromId;
        DamagedEntityId = damagedEntityId;
        FromPosition = fromPosition;
        Info = info;
    }
}
