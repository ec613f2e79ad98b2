using Bang.Components;

namespace Road.Components;

/// <summary>
/// The entity can be damaged by damage dealers.
/// </summary>
public readonly struct DamageReceiverComponent : IComponent
{
    /// <summary>
    /// How strongly the attacker is pushed back on a hit; zero for none.
    /// </summary>
    public float RecoilMultiplier { get; init; } = 1;

    public DamageReceiverProperties Properties { get; init; } = DamageReceiverProperties.None;

    public DamageReceiverComponent() { }

    public DamageReceiverComponent(float knockback)
    {
        RecoilMultiplier = knockback;
    }
}
