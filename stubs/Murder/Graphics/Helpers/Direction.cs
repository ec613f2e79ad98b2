// Stand-in for the engine's direction helpers (Murder.Helpers), written from this game's calls.
using System.Numerics;
using Bang.Entities;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Utilities;

namespace Murder.Helpers;

/// <summary>Eight facing directions, clockwise from Right (y grows downwards).</summary>
public enum Direction
{
    Right, DownRight, Down, DownLeft, Left, UpLeft, Up, UpRight,
    /// <summary>No direction: its vector is zero.</summary>
    None,
}

/// <summary>Cardinal directions as flags, four bits apart.</summary>
[Flags]
public enum DirectionFlags
{
    None = 0,
    Right = 1,
    Down = 1 << 4,
    Left = 1 << 8,
    Up = 1 << 12,
}

public static class DirectionHelper
{
    public static Vector2 ToVector(this Direction d)
    {
        if (d == Direction.None) return Vector2.Zero;
        float angle = d.ToAngle();
        return new Vector2(MathF.Round(MathF.Cos(angle), 4), MathF.Round(MathF.Sin(angle), 4));
    }

    /// <summary>Angle in radians (0 is right, y down).</summary>
    public static float ToAngle(this Direction d) => (int)d * MathF.PI / 4;

    public static Direction FromAngle(float angle)
    {
        int i = (int)MathF.Round(angle / (MathF.PI / 4));
        return (Direction)(((i % 8) + 8) % 8);
    }

    public static Direction FromVector(this Vector2 v) => FromAngle(MathF.Atan2(v.Y, v.X));

    public static Direction FromVectorWith4Directions(Vector2 v) =>
        MathF.Abs(v.X) > MathF.Abs(v.Y) ? (v.X < 0 ? Direction.Left : Direction.Right) : (v.Y < 0 ? Direction.Up : Direction.Down);

    public static Direction FromVectorCardinal(Vector2 v) => FromVectorWith4Directions(v);
    public static Direction FromVectorWithVertical(Vector2 v) => v.Y < 0 ? Direction.Up : Direction.Down;
    public static Direction FromVectorWithHorizontal(Vector2 v) => v.X < 0 ? Direction.Left : Direction.Right;

    /// <summary>Diagonals go to their horizontal side (<see cref="Orientation.Side"/>) or their vertical one (front).</summary>
    public static Direction RoundTo4Directions(this Direction d, Orientation preference = Orientation.Side)
    {
        bool horizontal = preference is Orientation.Side or Orientation.Horizontal or Orientation.Right;
        return d switch
        {
            Direction.DownRight => horizontal ? Direction.Right : Direction.Down,
            Direction.UpRight => horizontal ? Direction.Right : Direction.Up,
            Direction.DownLeft => horizontal ? Direction.Left : Direction.Down,
            Direction.UpLeft => horizontal ? Direction.Left : Direction.Up,
            _ => d,
        };
    }

    public static Direction Invert(this Direction d) => d == Direction.None ? d : (Direction)(((int)d + 4) % 8);
    public static Direction Reverse(this Direction d) => d.Invert();

    /// <summary>Whether the direction faces left, so that sprites drawn facing right are mirrored.</summary>
    public static bool Flipped(this Direction d) => d is Direction.Left or Direction.UpLeft or Direction.DownLeft;
    public static ImageFlip GetFlipped(this Direction d) => d.Flipped() ? ImageFlip.Horizontal : ImageFlip.None;
    public static ImageFlip GetFlippedHorizontal(this Direction d) => d.GetFlipped();

    /// <summary>The animation suffix (n, s, e, ne, se) and whether it is mirrored from the right side.</summary>
    public static (string currentCardinal, bool flipped) ToCardinalFlipped(this Direction d) => d switch
    {
        Direction.Up => ("n", false),
        Direction.Down => ("s", false),
        Direction.UpRight => ("ne", false),
        Direction.UpLeft => ("ne", true),
        Direction.DownRight => ("se", false),
        Direction.DownLeft => ("se", true),
        Direction.Left => ("e", true),
        _ => ("e", false),
    };

    public static DirectionFlags ToDirectionFlag(this Direction d) => d.RoundTo4Directions() switch
    {
        Direction.Right => DirectionFlags.Right,
        Direction.Down => DirectionFlags.Down,
        Direction.Left => DirectionFlags.Left,
        _ => DirectionFlags.Up,
    };

    /// <summary>The direction from <paramref name="from"/> to <paramref name="to"/>.</summary>
    public static Direction LookAtEntity(Entity from, Entity to) => FromVector(to.GetGlobalPosition() - from.GetGlobalPosition());

    /// <summary>Turns <paramref name="e"/> to face <paramref name="target"/>; returns the new facing.</summary>
    public static Direction Face(this Entity e, Entity target)
    {
        Direction direction = LookAtEntity(e, target);
        e.SetFacing(direction);
        return direction;
    }

    public static Direction Random() => (Direction)System.Random.Shared.Next(8);
    public static Direction RandomCardinal() => (Direction)(System.Random.Shared.Next(4) * 2);
}
