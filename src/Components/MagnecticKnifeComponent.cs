/*
 * Stores an integer owner and a magnetic flag, both given to the constructor.
 */
using Bang.Components;

namespace Road.Components;

public readonly struct MagnecticKnifeComponent: IComponent
{
    public readonly int Owner;
    public readonly bool IsMagnetic;

    public MagnecticKnifeComponent(int owner, bool magnectic)
    {
        Owner = owner;
        IsMagnetic = magnectic;
    }
}
