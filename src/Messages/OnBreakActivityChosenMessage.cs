/*
 * Message naming a chosen break activity asset and the id it came from. From stays -1 and Activity
 * stays empty unless a constructor sets them; the single-guid constructor leaves From at -1.
 */
using Bang.Components;
using Murder.Attributes;
using Road.Assets;

namespace Road.Messages;

public readonly struct OnBreakActivityChosenMessage : IMessage
{
    public readonly int From = -1;

    [GameAssetId<BreakActivityAsset>]
    public readonly Guid Activity = Guid.Empty;

    public OnBreakActivityChosenMessage()
    {
    }
    public OnBreakActivityChosenMessage(Guid activity) 
    {
        Activity = activity;
    }

    public OnBreakActivityChosenMessage(int from, Guid activity)
    {
        From = from;
        Activity = activity;
    }
}
