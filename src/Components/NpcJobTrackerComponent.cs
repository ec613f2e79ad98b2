using Bang.Components;
using Road.Core;

namespace Road.Components;

/// <summary>
/// Tracks the job of an npc.
/// </summary>
public readonly struct NpcJobTrackerComponent : IComponent
{
    public readonly NpcId Id;

    public NpcJobTrackerComponent(NpcId id)
    {
        Id = id;
    }
}
