// Stand-in for the engine's random helpers (Murder.Utilities.RandomExtensions), written from this game's calls.
using System.Collections.Immutable;
using System.Numerics;

namespace Murder.Utilities;

public static class RandomExtensions
{
    /// <summary>A float in [0, 1).</summary>
    public static float NextFloat(this System.Random random) => random.NextSingle();

    /// <summary>A float in [0, <paramref name="max"/>).</summary>
    public static float NextFloat(this System.Random random, float max) => random.NextSingle() * max;

    /// <summary>A float in [<paramref name="min"/>, <paramref name="max"/>).</summary>
    public static float NextFloat(this System.Random random, float min, float max) => min + random.NextSingle() * (max - min);

    /// <summary>True with probability <paramref name="chance"/> (0 to 1).</summary>
    public static bool TryWithChanceOf(this System.Random random, float chance) => random.NextSingle() < chance;

    /// <summary>True with probability <paramref name="percentage"/> out of 100.</summary>
    public static bool TryNextPercentageChance(this System.Random random, float percentage) => random.NextSingle() * 100 < percentage;

    /// <summary>An int from <paramref name="min"/> to <paramref name="max"/>, both included.</summary>
    public static int NextInt(this System.Random random, int min, int max) => random.Next(min, max + 1);

    /// <summary>An angle in radians, in [0, 2π).</summary>
    public static float NextAngle(this System.Random random) => random.NextSingle() * MathF.Tau;

    /// <summary>A unit vector pointing at a random angle.</summary>
    public static Vector2 Direction(this System.Random random) => random.Direction(0, MathF.Tau);

    /// <summary>A unit vector pointing at a random angle between <paramref name="minAngle"/> and <paramref name="maxAngle"/> (radians).</summary>
    public static Vector2 Direction(this System.Random random, float minAngle, float maxAngle)
    {
        float angle = random.NextFloat(minAngle, maxAngle);
        return new Vector2(MathF.Cos(angle), MathF.Sin(angle));
    }

    /// <summary>Direction <paramref name="index"/> of <paramref name="total"/> spread around the circle, each at a random angle within its own slice.</summary>
    public static Vector2 DistributedDirection(this System.Random random, int index, int total)
    {
        float slice = MathF.Tau / System.Math.Max(1, total);
        return random.Direction(index * slice, (index + 1) * slice);
    }

    /// <summary><see cref="DistributedDirection(System.Random, int, int)"/>, <paramref name="minLength"/> to <paramref name="maxLength"/> long.</summary>
    public static Vector2 DistributedDirection(this System.Random random, int index, int total, float minLength, float maxLength) =>
        random.DistributedDirection(index, total) * random.NextFloat(minLength, maxLength);

    public static bool FlipACoin(this System.Random random) => random.Next(2) == 0;

    /// <summary>One of <paramref name="items"/>, picked at random.</summary>
    public static T AnyOf<T>(this System.Random random, ImmutableArray<T> items) => items[random.Next(items.Length)];

    public static T GetRandom<T>(this ImmutableArray<T> items, System.Random random) => items[random.Next(items.Length)];

    public static T GetRandom<T>(this IList<T> items, System.Random random) => items[random.Next(items.Count)];

    public static T GetRandom<T>(this T[] items, System.Random random) => items[random.Next(items.Length)];
}
