namespace Road.Interactions;

/// <summary>
/// Flags on bits 0 to 3; they can be combined.
/// </summary>
[Flags]
public enum NpcEventReactionFlags
{
    None = 0,
    OncePerDay = 1 << 0,

    /// <summary>
    /// Display the event balloon "!", if the conditions are met.
    /// </summary>
    DisplayBalloon = 1 << 1,

    /// <summary>
    /// Play some gameplay event to start the reaction.
    /// </summary>
    PlayEvent = 1 << 2,

    /// <summary>
    /// Skip the interaction if this npc is doing some fight.
    /// </summary>
    SkipDuringCombat = 1 << 3,
}
