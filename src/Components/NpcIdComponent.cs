using Bang.Components;
using Road.Core;

namespace Road.Components;

/// <summary>
/// Which npc this entity is.
/// </summary>
public readonly struct NpcIdComponent : IComponent
{
    public readonly NpcId Id;

    public NpcIdComponent(NpcId id)
    {
        Id = id;
    }
}
