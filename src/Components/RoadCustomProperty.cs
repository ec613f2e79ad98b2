namespace Road.Components;

/// <summary>
/// Names of the children that the game's state machines look for on their entities.
/// </summary>
public static class RoadCustomProperty
{
    /// <summary>
    /// The child that shows the text of an action (the days of food left in a feeder).
    /// </summary>
    public const string ActionText = "ActionText";
}
