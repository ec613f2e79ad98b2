using Bang.Components;
using System.Collections.Immutable;

namespace Road.Components;

/// <summary>
/// Interactions run when items enter or leave, by item, and for any item.
/// </summary>
public readonly struct TrackItemsNearbyComponent : IComponent
{
    public ImmutableDictionary<Guid, TrackItemEnteredInfo> OnEnter { get; init; } = ImmutableDictionary<Guid, TrackItemEnteredInfo>.Empty;
    public ImmutableDictionary<Guid, TrackItemEnteredInfo> OnExit { get; init; } = ImmutableDictionary<Guid, TrackItemEnteredInfo>.Empty;
    public ImmutableArray<TrackItemEnteredInfo>? AnyOnEnter { get; init; } = null;
    public ImmutableArray<TrackItemEnteredInfo>? AnyOnExit { get; init; } = null;

    public TrackItemsNearbyComponent() { }
}
