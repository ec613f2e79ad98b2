using Bang.Components;

namespace Road.Components;

/// <summary>
/// The entity id of whoever owns this entity, such as the caster of a skill.
/// </summary>
public readonly struct OwnerComponent : IComponent
{
    public readonly int Owner;

    public OwnerComponent(int owner)
    {
        Owner = owner;
    }
}
