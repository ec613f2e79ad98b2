using Bang.Components;
using Bang.Interactions;
using System.Collections.Immutable;

namespace Road.Components;

/// <summary>
/// Triggers a list of actions when it is opened, but does not trigger when it is closed.
/// </summary>
public readonly struct InteractOnDoorOpenedComponent : IComponent
{
    /// <summary>
    /// Empty by default, so an opened door with no configured actions triggers nothing.
    /// </summary>
    public readonly ImmutableArray<IInteractiveComponent> Interactives = [];
    public InteractOnDoorOpenedComponent()
    { }
}
