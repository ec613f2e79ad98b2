/*
 * Describes a jump area through its direction, jump time, jump distance and properties, and the
 * runtime state of an entity inside one. InsideJumpAreaComponent copies those values and stamps
 * TimeStarted with Game.Now when constructed. Reset returns a copy restamped to the current time,
 * leaving everything else as it was.
 */
using System.Numerics;
using Bang.Components;
using Murder;
using Murder.Core.Smart;
using Murder.Helpers;
using Murder.Utilities.Attributes;

namespace Road.Components;

public readonly struct JumpAreaComponent : IComponent
{
    /// <summary>
    /// Direction of the jump area
    /// </summary>
    public readonly Direction Direction = Direction.Down;

    /// <summary>
    /// Time it takes to jump
    /// </summary>
    public readonly SmartFloat TimeToJump = new();

    /// <summary>
    /// Determines how far the Jump goes
    /// </summary>
    public readonly Vector2 JumpDistance = new Vector2(0, 32);

    public readonly JumpAreaProperties Properties = JumpAreaProperties.None;

    public JumpAreaComponent() { }
}

[RuntimeOnly]
public readonly struct InsideJumpAreaComponent : IComponent
{
    /// <summary>
    /// An init property rather than a readonly field, because an object initializer cannot assign
    /// readonly fields, and the with expression in Reset needs to replace this value.
    /// </summary>
    public float TimeStarted { get; init; }
    public readonly float TimeRemainingMax = 0;
    public readonly Direction Direction = Direction.Down;
    public readonly Vector2 JumpDistance;
    public readonly JumpAreaProperties Properties = JumpAreaProperties.None;

    public InsideJumpAreaComponent(float timeRemainingMax, Direction direction, Vector2 jumpDistance, JumpAreaProperties properties)
    {
        TimeStarted = Game.Now;
        this.TimeRemainingMax = timeRemainingMax;
        this.Direction = direction;
        this.JumpDistance = jumpDistance;
        this.Properties = properties;
    }

    internal InsideJumpAreaComponent Reset() => this with { TimeStarted = Game.Now };
}
