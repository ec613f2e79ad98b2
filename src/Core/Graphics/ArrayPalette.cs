/*
 * Holds color palettes keyed by a time value and blends between neighbouring palettes at the
 * position set by SetDelta. The constructor reads each palette's colors from a texture and keeps
 * the keys sorted. GetLerpedColor then finds the keys around Delta and interpolates one color
 * index between their two palettes.
 */
using Microsoft.Xna.Framework;
using Murder.Utilities;
using Road.Assets;
using Road.Services;
using System.Collections.Immutable;

namespace Road.Core.Graphics;

public struct ArrayPalette : IDynamicPalette
{
    /// <summary>
    /// The index and what it represents in our day time system.
    /// This palette is a copy of the available colors.
    /// </summary>
    private readonly ImmutableDictionary<float, Color[]> _palettes;

    /// <summary>
    /// If we sort the palettes, this is the order which we do it.
    /// </summary>
    private readonly ImmutableArray<float> _orderedPalettes;

    /// <summary>
    /// Interpolation over the two palettes. 
    /// Use 'SetDelta(value)' to various where we are.
    /// </summary>
    public float Delta { get; private set; } = 0;

    public int ColorCount => _palettes.FirstOrDefault().Value.Length;

    public void SetDelta(float delta)
    {
        Delta = delta;
    }

    public ArrayPalette(ImmutableDictionary<float, RoadLibraryAsset.DayTimeEffectInfo> palettes)
    {
        _palettes = ImmutableDictionary<float, Color[]>.Empty;
        var palettesBuilder = ImmutableDictionary.CreateBuilder<float, Color[]>();
        foreach (var p in palettes)
        {
            var texture = Murder.Game.Data.FetchTexture(Path.Join("images", p.Value.Texture));
            // Only the first 12 colors of each texture are read, so every stored palette has 12
            // entries and ColorCount reports 12.
            Color[] data = new Color[12];
            texture.GetData(data);
            palettesBuilder.Add(p.Key, data);
        }

        _palettes = palettesBuilder.ToImmutable();
        // The keys are sorted ascending, which the key search walks to find the pair around Delta.
        _orderedPalettes = _palettes.OrderBy(f => f.Key).Select(kv => kv.Key).ToImmutableArray();
    }

    /// <summary>
    /// On ascending input this returns the largest value not above targetValue and the first value
    /// above it. It falls back to 0 or 1 when a side has none; for keys {0, 0.5, 1} and target 0.7
    /// it returns (0.5, 1).
    /// </summary>
    static public (float, float) GetKeys(ImmutableArray<float> array, float targetValue)
    {
        float? most_below_target = null;
        float? most_above_target = null;

        foreach (float value in array)
        {
            if (value <= targetValue && most_below_target is not null && targetValue - value > targetValue - most_below_target)
            {
                continue;
            }

            if (value > targetValue && most_above_target is not null && value - targetValue > most_above_target - targetValue)
            {
                continue;
            }

            if (value <= targetValue)
            {
                most_below_target = value;
            }

            if (value > targetValue)
            {
                most_above_target = value;
                break;
            }
        }

        return (most_below_target.GetValueOrDefault(), most_above_target ?? 1);
    }


    public Murder.Core.Graphics.Color GetLerpedColor(int index)
    {
        (float key1, float key2) = ShaderServices.GetKeys(_orderedPalettes, Delta);

        Color[] palette1 = _palettes[key1];
        Color[] palette2 = _palettes[key2];

        // Equal keys return the first palette's color directly, avoiding a division by zero.
        // Otherwise the weight is Delta's position between the keys, so keys 0.5 and 1 with Delta
        // 0.75 give 0.5.
        return key2 - key1 == 0 ? (Murder.Core.Graphics.Color)palette1[index] : Murder.Core.Graphics.Color.Lerp(palette1[index], palette2[index], Calculator.Clamp01((Delta - key1) / (key2 - key1)));
    }
}
