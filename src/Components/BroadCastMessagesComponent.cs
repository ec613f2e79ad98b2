/*
 * Chooses where messages are broadcast: to children by default, to a given mode, or to one target
 * whose id the int constructor stores together with BroadcastTo.Target.
 */
using Bang;
using Bang.Components;
using Murder.Attributes;

namespace Road.Components;

public readonly struct BroadCastMessagesComponent : IComponent
{
    public readonly BroadcastTo BroadcastTo = BroadcastTo.Children;

    [Serialize, HideInEditor]
    public readonly int Target = -1;

    public BroadCastMessagesComponent() { }

    public BroadCastMessagesComponent(BroadcastTo broadcastTo)
    {
        BroadcastTo = broadcastTo;
    }

    public BroadCastMessagesComponent(int target)
    {
        BroadcastTo = BroadcastTo.Target;
        Target = target;
    }
}
