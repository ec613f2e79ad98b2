/*
 * Tags a crop with an NpcId, which is NpcId.None unless the constructor is given one.
 */
using Bang.Components;
using Road.Core;

namespace Road.Components;

public readonly struct IsNpcCropComponent : IComponent
{
    public readonly NpcId Id = NpcId.None;

    public IsNpcCropComponent()
    {
    }

    public IsNpcCropComponent(NpcId id)
    {
        Id = id;
    }
}
