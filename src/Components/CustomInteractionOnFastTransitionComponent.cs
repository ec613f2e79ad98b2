/*
 * Holds an immutable list of interactive components, which is empty unless data sets it.
 */
using Bang.Components;
using Bang.Interactions;
using System.Collections.Immutable;

namespace Road.Components;

public readonly struct CustomInteractionOnFastTransitionComponent : IComponent
{
    public readonly ImmutableArray<IInteractiveComponent> Interactions = [];
    public CustomInteractionOnFastTransitionComponent() { }
}
