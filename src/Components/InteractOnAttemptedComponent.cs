/*
 * Lists interactions tied to an attempted interaction. The array starts empty rather than default,
 * so enumerating it needs no default check.
 */
using Bang.Components;
using Bang.Interactions;
using Murder.Core.Graphics;
using Murder.Utilities.Attributes;
using System.Collections.Immutable;

namespace Road.Components;

public readonly struct InteractOnAttemptedComponent : IComponent
{
    public readonly ImmutableArray<IInteractiveComponent> Interactions = ImmutableArray<IInteractiveComponent>.Empty;

    public InteractOnAttemptedComponent()
    {
    }
}
