namespace Road.Core;

/// <summary>
/// Information is 0 and so the default style.
/// </summary>
public enum MessageStyle
{
    Information,
    Reward,
    YouGaveItem,

    /// <summary>
    /// Use in quests that happen behid the scenes.
    /// </summary>
    Printed,
    /// <summary>
    /// Use in quests that happen behid the scenes.
    /// </summary>
    Returned,
    Book,
    NpcGaveItem,
    Calendar,
    Map,
    Money,
}
