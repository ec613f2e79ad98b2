using Microsoft.Xna.Framework;
using Murder.Diagnostics;
using Murder.Utilities;
using System.Collections.Immutable;

namespace Road.Core.Graphics;

/// <summary>
/// Layer of the palettes.
/// </summary>
public struct PaletteLayer
{
    /// <summary>
    /// Name of this layer, for debugging purposes. Optional.
    /// </summary>
    public readonly string Name { get; init; }

    /// <summary>
    /// Time this layer was created.
    /// </summary>
    /// <remarks>
    /// If this isn't set, it will be automatically filled into creation layer time.
    /// </remarks>
    public readonly float CreationTime { get; init; }

    /// <summary>
    /// Time for this layer to completely merge into the image (if not set, it uses 1).
    /// </summary>
    public readonly float FadeTime { get; init; } = 1f;

    /// <summary>
    /// When destroying this layer, sets when the palette was started to be destroyed.
    /// </summary>
    public float? DestructionTime = null;

    public readonly float MaxFactor { get; init; } = 1f;

    public readonly IDynamicPalette Palette { get; init; }
    public readonly PaletteTarget Target { get; init; }

    public PaletteLayer(string name, IDynamicPalette palette, PaletteTarget paletteTarget, float fadeTime = 1f)
    {
        Name = name;

        FadeTime = fadeTime;
        // Creation time uses unscaled time so fades continue while game time is paused or slowed.
        CreationTime = Murder.Game.NowUnscaled;
        DestructionTime = null;

        Palette = palette;
        Target = paletteTarget;
    }

    public PaletteLayer Destroy()
    {
        // Returns a copy with the timestamp set because this is a struct; callers must store the
        // result.
        DestructionTime = Murder.Game.NowUnscaled;
        return this;
    }

    internal PaletteLayer Merge(PaletteLayer toLayer)
    {
        if (Target != toLayer.Target)
        {
            // A target mismatch is only logged; the merge still proceeds using this layer's
            // target.
            GameLogger.Log("Can't merge palettes from different targets");
        }

        // First merge the 'SinglePalette'
        SinglePalette merged = SinglePalette.Merge(Palette, toLayer.Palette);

        float t = GetWeight(Murder.Game.NowUnscaled);
        float o = toLayer.GetWeight(Murder.Game.NowUnscaled);

        // The merged layer gets creation time -1, so its fade is already complete and its weight
        // is MaxFactor, the average of both weights, e.g. 1 and 0.5 give 0.75.
        return new($"Merged ('{Name}'+'{toLayer.Name}')", merged, Target)
        {
            CreationTime = -1,
            DestructionTime = Murder.Game.NowUnscaled,
            MaxFactor = (t + o) / 2
        };
    }

    /// <summary>
    /// Fetches the weight of this palette.
    /// </summary>
    public readonly float GetWeight(float nowUnscaled)
    {
        // A zero or negative fade time means the layer is at full weight immediately and avoids
        // dividing by zero.
        if (FadeTime <= 0f)
        {
            return MaxFactor;
        }

        // E.g. fade 2, created at 10, now 11: weight is 0.5 times MaxFactor.
        return Calculator.Clamp01((nowUnscaled - CreationTime) / FadeTime) * MaxFactor;
    }
}
