// Stand-in for the engine's maths helpers (Murder.Utilities.Calculator), written from this game's calls.
using System.Collections.Immutable;
using System.Numerics;
using Murder.Core.Geometry;

namespace Murder.Utilities;

public static class Calculator
{
    public const float DegToRad = MathF.PI / 180f;

    public static float Clamp01(this float v) => Math.Clamp(v, 0f, 1f);
    public static float Clamp01(int v) => Math.Clamp(v, 0, 1);

    /// <summary>How far <paramref name="elapsed"/> is into <paramref name="maxTime"/>, clamped to [0, 1].</summary>
    public static float ClampTime(this float elapsed, float maxTime) => maxTime <= 0 ? 1 : Clamp01(elapsed / maxTime);
    public static float ClampTime(this float elapsed, float maxTime, EaseKind easing) => Ease.Evaluate(ClampTime(elapsed, maxTime), easing);
    public static float ClampTime(this float start, float now, float duration) => ClampTime(now - start, duration);

    /// <summary>Rises to 1 over <paramref name="fadeIn"/>, holds for <paramref name="hold"/>, then falls to 0 over <paramref name="fadeOut"/>.</summary>
    public static float ClampTime(this float elapsed, float fadeIn, float hold, float fadeOut)
    {
        if (elapsed < fadeIn) return ClampTime(elapsed, fadeIn);
        if (elapsed < fadeIn + hold) return 1;
        return 1 - ClampTime(elapsed - fadeIn - hold, fadeOut);
    }

    public static int RoundToInt(this float v) => (int)MathF.Round(v);
    public static int RoundToInt(this double v) => (int)Math.Round(v);
    public static int FloorToInt(this float v) => (int)MathF.Floor(v);
    public static int CeilToInt(this float v) => (int)MathF.Ceiling(v);
    public static float Floor(float v) => MathF.Floor(v);

    /// <summary>The angle wrapped into [0, 2π).</summary>
    public static float NormalizeAngle(this float angle) => ((angle % MathF.Tau) + MathF.Tau) % MathF.Tau;
    public static float Min(float a, float b) => MathF.Min(a, b);

    /// <summary>Rounds up below <paramref name="threshold"/> (so a small amount still shows) and down from it.</summary>
    public static int FloorOrCeilFromThreshold(float value, float threshold) =>
        value > 0 && value < threshold ? CeilToInt(value) : FloorToInt(value);

    public static float Lerp(float a, float b, float t) => a + (b - a) * t;
    public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => Vector2.Lerp(a, b, t);
    public static int LerpInt(float a, float b, float t) => RoundToInt(Lerp(a, b, t));

    /// <summary>Frame-rate independent smoothing: half of the distance is covered every <paramref name="halfLife"/> seconds.</summary>
    public static float LerpSmooth(float a, float b, float deltaTime, float halfLife) =>
        b + (a - b) * MathF.Pow(2, -deltaTime / halfLife);

    public static Vector2 LerpSmooth(Vector2 a, Vector2 b, float deltaTime, float halfLife) => Vector2Helper.LerpSmooth(a, b, deltaTime, halfLife);

    /// <summary>Maps [0, 1] onto [min, max].</summary>
    public static float Remap(float t, float min, float max) => min + t * (max - min);
    public static float Remap(float v, float inMin, float inMax, float outMin, float outMax) =>
        inMax == inMin ? outMin : outMin + (v - inMin) / (inMax - inMin) * (outMax - outMin);

    /// <summary>Steps toward <paramref name="target"/> by at most <paramref name="maxDelta"/>.</summary>
    public static float Approach(float current, float target, float maxDelta) =>
        current < target ? MathF.Min(current + maxDelta, target) : MathF.Max(current - maxDelta, target);
    public static Vector2 Approach(ref Vector2 current, Vector2 target, float maxDelta)
    {
        Vector2 delta = target - current;
        float length = delta.Length();
        current = length <= maxDelta || length == 0 ? target : current + delta / length * maxDelta;
        return current;
    }

    /// <summary>Wraps <paramref name="value"/> into [min, max] (both inclusive).</summary>
    public static int WrapAround(this int value, in int min, in int max)
    {
        int range = max - min + 1;
        if (range <= 0) return min;
        return min + ((value - min) % range + range) % range;
    }

    /// <summary>Moves <paramref name="value"/> by <paramref name="delta"/>, wrapping within [0, max].</summary>
    public static int Move(int value, int delta, int max) => WrapAround(value + delta, 0, max);

    /// <summary>Folds <paramref name="value"/> back and forth (ping-pong) into [min, max].</summary>
    public static int Bounces(int value, int min, int max)
    {
        int range = max - min;
        if (range <= 0) return min;
        int t = ((value - min) % (2 * range) + 2 * range) % (2 * range);
        return min + (t <= range ? t : 2 * range - t);
    }

    public static int Digits(int value) => value == 0 ? 1 : (int)Math.Floor(Math.Log10(Math.Abs((double)value))) + 1;

    public static bool AlmostEqual(float a, float b, float epsilon = 0.0001f) => MathF.Abs(a - b) < epsilon;

    public static bool DistanceCheck(this Vector2 a, Vector2 b, float distance) => Vector2.DistanceSquared(a, b) <= distance * distance;

    /// <summary>True for the first half of each 1/<paramref name="frequency"/> second period.</summary>
    public static bool Blink(float frequency, bool scaled = false) =>
        ((scaled ? Game.Now : Game.NowUnscaled) * frequency) % 1 < 0.5f;

    /// <summary>A 0..1 sine wave of the given speed.</summary>
    public static float Wave(float speed, bool scaled = false) =>
        (MathF.Sin((scaled ? Game.Now : Game.NowUnscaled) * speed) + 1) / 2;

    public static float Parabola(float t) => 4 * t * (1 - t);
    public static float PowerCurve(float t, float peak, float power) =>
        t < peak ? MathF.Pow(t / peak, power) : MathF.Pow((1 - t) / (1 - peak), power);

    public static Vector2 RandomPointInCircleEdge()
    {
        float angle = Random.Shared.NextSingle() * MathF.Tau;
        return new Vector2(MathF.Cos(angle), MathF.Sin(angle));
    }

    public static Vector2 RandomPointInsideCircle() => RandomPointInCircleEdge() * MathF.Sqrt(Random.Shared.NextSingle());

    public static Vector2 RandomPointInRectangle(IntRectangle r) =>
        new(r.X + Random.Shared.NextSingle() * r.Width, r.Y + Random.Shared.NextSingle() * r.Height);

    public static T RandomChoice<T>(IList<T> items) => items[Random.Shared.Next(items.Count)];

    public static T? TryGet<T>(this IList<T> list, int index) where T : struct =>
        index >= 0 && index < list.Count ? list[index] : null;
    public static T? TryGet<T>(this ImmutableArray<T> list, int index) where T : struct =>
        index >= 0 && index < list.Length ? list[index] : null;

    public static Vector2 ClosestPointOnSegment(Vector2 p, Vector2 a, Vector2 b) => DetailedClosestPointOnSegment(p, a, b).Point;

    /// <summary>The closest point on segment a-b and how far along it (0 at a, 1 at b) it lies.</summary>
    public static (Vector2 Point, float T) DetailedClosestPointOnSegment(Vector2 p, Vector2 a, Vector2 b)
    {
        Vector2 ab = b - a;
        float lengthSquared = ab.LengthSquared();
        float t = lengthSquared == 0 ? 0 : Clamp01(Vector2.Dot(p - a, ab) / lengthSquared);
        return (a + ab * t, t);
    }

    /// <summary>A point on a circle arc: t = 0 is at <paramref name="startAngle"/>, t = 1 at <paramref name="endAngle"/> (degrees, y up).</summary>
    public static Vector2 GetPositionInSemicircle(float t, Vector2 center, float radius, float startAngle, float endAngle)
    {
        float angle = Lerp(startAngle, endAngle, t) * DegToRad;
        return center + new Vector2(MathF.Cos(angle), -MathF.Sin(angle)) * radius;
    }
}
