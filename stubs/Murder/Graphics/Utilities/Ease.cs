// Stand-in for the engine's easing helpers (Murder.Utilities.Ease, EaseKind), written from this game's calls.
namespace Murder.Utilities;

/// <summary>Easing curves; (EaseKind)8 and (EaseKind)9 are CubeIn and CubeOut, as the game's casts use them.</summary>
public enum EaseKind
{
    Linear = 0,
    QuadIn, QuadOut, QuadInOut,
    SineIn, SineOut, SineInOut,
    CubeInOut,
    CubeIn = 8,
    CubeOut = 9,
    QuartIn, QuartOut, QuartInOut,
    QuintIn, QuintOut, QuintInOut,
    ExpoIn, ExpoOut, ExpoInOut,
    CircIn, CircOut, CircInOut,
    BackIn, BackOut, BackInOut,
    ElasticIn, ElasticOut, ElasticInOut,
    BounceIn, BounceOut, BounceInOut,
}

public static class Ease
{
    private const float C1 = 1.70158f;
    private const float C2 = C1 * 1.525f;

    public static float Linear(this float t) => t;
    public static float QuadIn(this float t) => t * t;
    public static float QuadOut(this float t) => 1 - (1 - t) * (1 - t);
    public static float QuadInOut(this float t) => t < 0.5f ? 2 * t * t : 1 - MathF.Pow(-2 * t + 2, 2) / 2;
    public static float CubeIn(this float t) => t * t * t;
    public static float CubeOut(this float t) => 1 - MathF.Pow(1 - t, 3);
    public static float CubeInOut(this float t) => t < 0.5f ? 4 * t * t * t : 1 - MathF.Pow(-2 * t + 2, 3) / 2;
    public static float QuartIn(this float t) => t * t * t * t;
    public static float QuartOut(this float t) => 1 - MathF.Pow(1 - t, 4);
    public static float QuartInOut(this float t) => t < 0.5f ? 8 * t * t * t * t : 1 - MathF.Pow(-2 * t + 2, 4) / 2;
    public static float QuintIn(this float t) => t * t * t * t * t;
    public static float QuintOut(this float t) => 1 - MathF.Pow(1 - t, 5);
    public static float QuintInOut(this float t) => t < 0.5f ? 16 * MathF.Pow(t, 5) : 1 - MathF.Pow(-2 * t + 2, 5) / 2;
    public static float SineIn(this float t) => 1 - MathF.Cos(t * MathF.PI / 2);
    public static float SineOut(this float t) => MathF.Sin(t * MathF.PI / 2);
    public static float SineInOut(this float t) => -(MathF.Cos(MathF.PI * t) - 1) / 2;
    public static float ExpoIn(this float t) => t <= 0 ? 0 : MathF.Pow(2, 10 * t - 10);
    public static float ExpoOut(this float t) => t >= 1 ? 1 : 1 - MathF.Pow(2, -10 * t);
    public static float ExpoInOut(this float t) => t <= 0 ? 0 : t >= 1 ? 1 : t < 0.5f ? MathF.Pow(2, 20 * t - 10) / 2 : (2 - MathF.Pow(2, -20 * t + 10)) / 2;
    public static float CircIn(this float t) => 1 - MathF.Sqrt(1 - MathF.Pow(Math.Clamp(t, 0, 1), 2));
    public static float CircOut(this float t) => MathF.Sqrt(1 - MathF.Pow(Math.Clamp(t, 0, 1) - 1, 2));
    public static float CircInOut(this float t) => t < 0.5f ? CircIn(2 * t) / 2 : (1 + CircOut(2 * t - 1)) / 2;
    public static float BackIn(this float t) => (C1 + 1) * t * t * t - C1 * t * t;
    public static float BackOut(this float t) => 1 + (C1 + 1) * MathF.Pow(t - 1, 3) + C1 * MathF.Pow(t - 1, 2);
    public static float BackInOut(this float t) => t < 0.5f
        ? MathF.Pow(2 * t, 2) * ((C2 + 1) * 2 * t - C2) / 2
        : (MathF.Pow(2 * t - 2, 2) * ((C2 + 1) * (t * 2 - 2) + C2) + 2) / 2;

    /// <summary>A back-out with a smaller overshoot.</summary>
    public static float BackOutSm(this float t)
    {
        const float c = 0.6f;
        return 1 + (c + 1) * MathF.Pow(t - 1, 3) + c * MathF.Pow(t - 1, 2);
    }

    public static float ElasticIn(this float t) => t <= 0 ? 0 : t >= 1 ? 1 : -MathF.Pow(2, 10 * t - 10) * MathF.Sin((t * 10 - 10.75f) * (2 * MathF.PI / 3));
    public static float ElasticOut(this float t) => t <= 0 ? 0 : t >= 1 ? 1 : MathF.Pow(2, -10 * t) * MathF.Sin((t * 10 - 0.75f) * (2 * MathF.PI / 3)) + 1;
    public static float ElasticInOut(this float t) => t < 0.5f ? ElasticIn(2 * t) / 2 : (1 + ElasticOut(2 * t - 1)) / 2;

    public static float BounceOut(this float t)
    {
        const float n = 7.5625f, d = 2.75f;
        if (t < 1 / d) return n * t * t;
        if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
        if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
        t -= 2.625f / d; return n * t * t + 0.984375f;
    }
    public static float BounceIn(this float t) => 1 - BounceOut(1 - t);
    public static float BounceInOut(this float t) => t < 0.5f ? (1 - BounceOut(1 - 2 * t)) / 2 : (1 + BounceOut(2 * t - 1)) / 2;

    /// <summary>Smoothstep: eases in and out.</summary>
    public static float SmoothInSmoothOut(this float t) => t * t * (3 - 2 * t);

    /// <summary>Goes 0 to 1 at the middle and back to 0.</summary>
    public static float ToAndFrom(this float t) => t < 0.5f ? t * 2 : (1 - t) * 2;

    /// <summary>Random flicker that settles on 1 when <paramref name="t"/> reaches 1.</summary>
    public static float FlickerRandom(this float t) =>
        t >= 1 ? 1 : Math.Clamp(t + (Random.Shared.NextSingle() - 0.5f) * (1 - t), 0, 1);

    /// <summary>
    /// Rises with <paramref name="attackKind"/> over the first <paramref name="attack"/> of t, holds 1 for
    /// <paramref name="sustain"/>, then falls back to 0 with <paramref name="releaseKind"/>.
    /// </summary>
    public static float Envelope(float t, float attack, float sustain, EaseKind attackKind, EaseKind releaseKind)
    {
        if (t < attack) return Evaluate(t / attack, attackKind);
        if (t < attack + sustain) return 1;
        float rest = 1 - attack - sustain;
        return rest <= 0 ? 0 : 1 - Evaluate((t - attack - sustain) / rest, releaseKind);
    }

    public static float Evaluate(this float t, EaseKind kind) => kind switch
    {
        EaseKind.QuadIn => QuadIn(t), EaseKind.QuadOut => QuadOut(t), EaseKind.QuadInOut => QuadInOut(t),
        EaseKind.SineIn => SineIn(t), EaseKind.SineOut => SineOut(t), EaseKind.SineInOut => SineInOut(t),
        EaseKind.CubeIn => CubeIn(t), EaseKind.CubeOut => CubeOut(t), EaseKind.CubeInOut => CubeInOut(t),
        EaseKind.QuartIn => QuartIn(t), EaseKind.QuartOut => QuartOut(t), EaseKind.QuartInOut => QuartInOut(t),
        EaseKind.QuintIn => QuintIn(t), EaseKind.QuintOut => QuintOut(t), EaseKind.QuintInOut => QuintInOut(t),
        EaseKind.ExpoIn => ExpoIn(t), EaseKind.ExpoOut => ExpoOut(t), EaseKind.ExpoInOut => ExpoInOut(t),
        EaseKind.CircIn => CircIn(t), EaseKind.CircOut => CircOut(t), EaseKind.CircInOut => CircInOut(t),
        EaseKind.BackIn => BackIn(t), EaseKind.BackOut => BackOut(t), EaseKind.BackInOut => BackInOut(t),
        EaseKind.ElasticIn => ElasticIn(t), EaseKind.ElasticOut => ElasticOut(t), EaseKind.ElasticInOut => ElasticInOut(t),
        EaseKind.BounceIn => BounceIn(t), EaseKind.BounceOut => BounceOut(t), EaseKind.BounceInOut => BounceInOut(t),
        _ => t,
    };
}
