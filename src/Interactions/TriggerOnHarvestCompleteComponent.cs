using Bang.Components;
using Bang.Interactions;
using Murder.Attributes;
using System.Collections.Immutable;

namespace Road.Interactions;

/// <summary>
/// Interactions run in array order after a harvest, with the parent as the interacted entity.
/// </summary>
public readonly struct TriggerOnHarvestCompleteComponent : IComponent
{
    /// <summary>
    /// Interactions that will be triggered once harvest is complete.
    /// </summary>
    [Tooltip("Interactions that will be triggered once harvest is complete.")]
    public readonly ImmutableArray<IInteractiveComponent> Interactions = ImmutableArray<IInteractiveComponent>.Empty;

    /// <summary>
    /// Explicit constructor so the Empty field initializer runs and Interactions is never a default
    /// array.
    /// </summary>
    public TriggerOnHarvestCompleteComponent()
    {
    }
}
