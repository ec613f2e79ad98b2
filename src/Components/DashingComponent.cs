/*
 * Runtime-only record of a dash, holding its speed, direction and Start and End values, all fixed
 * at construction.
 */
using System.Numerics;
using Bang.Components;
using Murder.Utilities.Attributes;

namespace Road.Components;

[RuntimeOnly]
public readonly struct DashingComponent : IComponent
{
    public readonly float Speed;
    public readonly float Start;
    public readonly float End;
    public readonly Vector2 Direction;

    public DashingComponent(float speed, float start, float end, Vector2 direction)
    {
        Speed = speed;
        Start = start;
        End = end;
        Direction = direction;
    }
}
