using Bang.Components;

namespace Road.Components;

/// <summary>
/// Damage dealt to the interactor when a held interaction completes.
/// </summary>
public readonly struct DamageOnInteractionCompleteComponent : IComponent
{
    public readonly int Damage;

    public DamageOnInteractionCompleteComponent(int damage)
    {
        Damage = damage;
    }
}
