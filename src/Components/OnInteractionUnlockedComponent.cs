/*
 * Holds a list of interactive components tied to an interaction being unlocked; the list starts
 * empty rather than default.
 */
using System.Collections.Immutable;
using Bang.Components;
using Bang.Interactions;

namespace Road.Components;

public readonly struct OnInteractionUnlockedComponent : IComponent
{
    public readonly ImmutableArray<IInteractiveComponent> Interactives
        = ImmutableArray<IInteractiveComponent>.Empty;

    public OnInteractionUnlockedComponent() { }
}
