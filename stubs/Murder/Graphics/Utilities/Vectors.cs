// Stand-in for the engine's vector helpers and extensions (Murder.Utilities), written from this game's calls.
using System.Numerics;
using Murder.Core.Geometry;
using XnaVector2 = Microsoft.Xna.Framework.Vector2;

namespace Murder.Utilities;

public static class Vector2Helper
{
    public static Vector2 Center => new(0.5f, 0.5f);
    public static Vector2 Up => new(0, -1);
    public static Vector2 Down => new(0, 1);
    public static Vector2 Left => new(-1, 0);
    public static Vector2 Right => new(1, 0);

    public static Vector2 FromAngle(float angle) => new(MathF.Cos(angle), MathF.Sin(angle));

    /// <summary>Lerps toward <paramref name="b"/> and snaps to it once within <paramref name="threshold"/>.</summary>
    public static Vector2 LerpSnap(Vector2 a, Vector2 b, float t, float threshold)
    {
        Vector2 r = Vector2.Lerp(a, b, t);
        return Vector2.DistanceSquared(r, b) < threshold * threshold ? b : r;
    }

    public static Vector2 LerpSmooth(Vector2 a, Vector2 b, float deltaTime, float halfLife) =>
        b + (a - b) * MathF.Pow(2, -deltaTime / halfLife);

    /// <summary>How far apart two directions point: 0 when aligned, 2 when opposite.</summary>
    public static float Deviation(Vector2 a, Vector2 b) => 1 - Vector2.Dot(a.NormalizedWithSanity(), b.NormalizedWithSanity());
}

public static class Vector2Extensions
{
    public static Point Point(this Vector2 v) => new(MathF.Round(v.X), MathF.Round(v.Y));
    public static Point ToPoint(this Vector2 v) => v.Point();
    public static Vector2 ToVector2(this Vector2 v) => v;
    public static XnaVector2 ToXnaVector2(this Vector2 v) => new(v.X, v.Y);
    public static Vector2 Rotate(this Vector2 v, float angle)
    {
        float c = MathF.Cos(angle), s = MathF.Sin(angle);
        return new Vector2(v.X * c - v.Y * s, v.X * s + v.Y * c);
    }
    public static Vector2 NormalizedWithSanity(this Vector2 v) => v == Vector2.Zero ? Vector2.Zero : Vector2.Normalize(v);
    public static Vector2 Normalized(this Vector2 v) => v.NormalizedWithSanity();
    public static Vector2 Perpendicular(this Vector2 v) => new(-v.Y, v.X);
    /// <summary>Rotated a quarter turn to the left (counter-clockwise on screen, y down).</summary>
    public static Vector2 PerpendicularLeft(this Vector2 v) => new(v.Y, -v.X);
    public static Vector2 PerpendicularRight(this Vector2 v) => new(-v.Y, v.X);
    /// <summary>Moves toward <paramref name="target"/> by at most <paramref name="amount"/>.</summary>
    public static Vector2 Approach(this Vector2 from, Vector2 target, float amount)
    {
        Vector2 d = target - from;
        float length = d.Length();
        return length <= amount || length == 0 ? target : from + d / length * amount;
    }
    public static float Manhattan(this Vector2 v) => MathF.Abs(v.X) + MathF.Abs(v.Y);
    public static Vector2 Floor(this Vector2 v) => new(MathF.Floor(v.X), MathF.Floor(v.Y));
    public static Vector2 Round(this Vector2 v) => new(MathF.Round(v.X), MathF.Round(v.Y));
    public static Vector2 Ceiling(this Vector2 v) => new(MathF.Ceiling(v.X), MathF.Ceiling(v.Y));
    public static float Angle(this Vector2 v) => MathF.Atan2(v.Y, v.X);
    public static bool HasValue(this Vector2 v) => v.X != 0 || v.Y != 0;
    public static bool IsInteger(this Vector2 v) => v.X == MathF.Floor(v.X) && v.Y == MathF.Floor(v.Y);
    public static Vector2 Mirror(this Vector2 v, Vector2 center) => new(2 * center.X - v.X, v.Y);
}
