/*
 * Holds a generic NPC id, which is None when the default constructor is used.
 */
using Bang.Components;
using Murder.Attributes;

namespace Road.Components;

public readonly struct GenericNpcIdComponent: IComponent
{
    public readonly GenericNpcId Id = GenericNpcId.None;
    public GenericNpcIdComponent() { }
}
