using Bang.Components;
using System.Collections.Immutable;

namespace Road.Components;

/// <summary>
/// The entities a damage dealer has hit.
/// </summary>
public readonly struct DamageHitComponent : IComponent
{
    public readonly ImmutableArray<int> TargetHit = ImmutableArray<int>.Empty;

    public DamageHitComponent() { }

    public DamageHitComponent(int targetHit) : this(ImmutableArray.Create(targetHit)) { }

    public DamageHitComponent(int[] targetHit) : this(ImmutableArray.Create(targetHit)) { }

    private DamageHitComponent(ImmutableArray<int> targetHit)
    {
        TargetHit = targetHit;
    }

    /// <summary>
    /// Adds a hit on <paramref name="target"/>.
    /// </summary>
    public DamageHitComponent Hit(int target) => new(TargetHit.Add(target));
}
