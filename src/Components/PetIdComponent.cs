/*
 * Holds two components. One ties a pet to its owning NpcId, None by default. The other holds a
 * plain integer id, zero by default.
 */
using Bang.Components;
using Road.Core;

namespace Road.Components;

public readonly struct NpcPetIdComponent : IComponent 
{
    public readonly NpcId Owner = NpcId.None;

    public NpcPetIdComponent() { }

    public NpcPetIdComponent(NpcId owner)
    {
        Owner = owner;
    }
}
public readonly struct PetIdComponent : IComponent 
{
    public readonly int Id = 0;

    public PetIdComponent() { }

    public PetIdComponent(int id)
    {
        Id = id;
    }
}
