namespace Road.Core;

/// <summary>
/// Flags on bits 0, 4, 8 and 12 can be combined.
/// </summary>
[Flags]
public enum RoutineScheduleProperties
{
    None = 0,
    TriggerImmediatelyOnConditionMet = 1 << 0,
    OnlyOnce = 1 << 4,
    AllowRecalculateOnDifferentMap = 1 << 8,

    /// <summary>
    /// When this npc is not on the same map as the player,
    /// other routines set to happen will still be triggered.
    /// </summary>
    AllowRunningOtherRoutinesWhenNotOnMap = 1 << 12,
}
