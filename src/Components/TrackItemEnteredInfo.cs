using Bang.Interactions;
using Murder.Utilities;
using System.Collections.Immutable;
using Murder.Messages.Physics;

namespace Road.Components;

/// <summary>
/// Interactions to run when an item (any item when <see cref="Item"/> is null) enters or leaves.
/// </summary>
public class TrackItemEnteredInfo
{
    public Guid? Item { get; init; }
    public CollisionDirection Direction { get; init; }
    public ImmutableArray<IInteractiveComponent> Actions { get; init; } = [];
}
