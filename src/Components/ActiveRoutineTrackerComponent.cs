using Bang.Components;
using Road.Core;

namespace Road.Components;

/// <summary>
/// Tracks the routines that run for one npc.
/// </summary>
public readonly struct ActiveRoutineTrackerComponent : IComponent
{
    public readonly NpcId Id;

    public ActiveRoutineTrackerComponent(NpcId id)
    {
        Id = id;
    }
}
