using Bang.Components;
using Road.Core;

namespace Road.Components;

/// <summary>
/// The npc id that interactions on this entity count as, when the root has none.
/// </summary>
public readonly struct PropagateNpcIdComponent : IComponent
{
    public readonly NpcId Id;

    public PropagateNpcIdComponent(NpcId id)
    {
        Id = id;
    }
}
