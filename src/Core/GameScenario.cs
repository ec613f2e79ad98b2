namespace Road.Core;

/// <summary>
/// Unused_1 keeps Interior at value 2; removing it would shift that value.
/// </summary>
public enum GameScenario
{
    /// <summary>
    /// This is the normal game scenario; Overworld.
    /// </summary>
    Overworld,
    Unused_1,

    /// <summary>
    /// Used in places like the interior with the planner.
    /// </summary>
    Interior,
}
