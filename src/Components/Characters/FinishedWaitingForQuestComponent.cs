using Bang.Components;

namespace Road.Components.Characters;

/// <summary>
/// Marks an npc that is done waiting for a quest.
/// </summary>
public readonly struct FinishedWaitingForQuestComponent : IComponent { }
