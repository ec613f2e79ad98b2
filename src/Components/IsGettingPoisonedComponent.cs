using Bang.Components;
using System.Collections.Immutable;

namespace Road.Components;

/// <summary>
/// The entity is being poisoned by the entities in <see cref="AffectedBy"/>.
/// </summary>
public readonly struct IsGettingPoisonedComponent : IComponent
{
    public readonly ImmutableHashSet<int> AffectedBy = ImmutableHashSet<int>.Empty;

    public IsGettingPoisonedComponent() { }

    public IsGettingPoisonedComponent(int affectedBy) : this(ImmutableHashSet.Create(affectedBy)) { }

    public IsGettingPoisonedComponent(ImmutableHashSet<int> affectedBy)
    {
        AffectedBy = affectedBy;
    }
}
