using System.Numerics;
using Bang.Components;

namespace Road.Components;

/// <summary>
/// Start, goal and duration describe one move. StartedAt is supplied by the caller, not read from
/// the clock.
/// </summary>
public readonly struct NpcMoveTrackerComponent : IComponent
{
    public readonly Vector2 Start;
    public readonly Vector2 Goal;
    public readonly float Duration;
    public readonly float StartedAt;

    /// <summary>
    /// Start the move tracking from a start, up until the goal was reached.
    /// </summary>
    /// <param name="start">The start of the movement.</param>
    /// <param name="goal">The value we've reached to stop the movement.</param>
    public NpcMoveTrackerComponent(Vector2 start, Vector2 goal, float duration, float startedAt)
    {
        this.Start = start;
        this.Goal = goal;
        this.Duration = duration;
        this.StartedAt = startedAt;
    }
}
