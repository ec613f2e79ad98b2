using Bang.Components;
using System.Collections.Immutable;

namespace Road.Components;

/// <summary>
/// The trackers as authored; turned into a <see cref="TrackItemsNearbyComponent"/> when the world
/// is first processed.
/// </summary>
public readonly struct TrackItemsNearbyEditorComponent : IComponent
{
    public readonly ImmutableArray<TrackItemEnteredInfo> Trackers = [];

    public TrackItemsNearbyEditorComponent() { }
}
