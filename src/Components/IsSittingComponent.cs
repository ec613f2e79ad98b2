/*
 * Records the id of the entity being sat on, -1 when none is given; it is not kept in save files.
 */
using Bang.Components;
using Murder.Attributes;

namespace Road.Components;

[DoNotPersistOnSave]
public readonly struct IsSittingComponent : IComponent 
{
    public readonly int EntityBeingSit = -1;

    public IsSittingComponent() { }

    public IsSittingComponent(int entityBeingSit)
    {
        EntityBeingSit = entityBeingSit;
    }
}
