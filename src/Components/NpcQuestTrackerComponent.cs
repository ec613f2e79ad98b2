using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks the npc quest tracker.
/// </summary>
public readonly struct NpcQuestTrackerComponent : IComponent { }
