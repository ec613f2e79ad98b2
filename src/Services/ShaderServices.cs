/*
 * Builds the two 12-colour palettes that the fixed palette shader reads, each time
 * UpdateFixedPaletteShader runs. Both palettes start from the base palette. Each palette layer of
 * the render context is then lerped into the main or the mask array by its weight. The two static
 * arrays are reused between calls, so GetLastMainPaletteColorCache and DarkestColor reflect the
 * latest update. GetKeys is a separate helper that finds the stored values around a target.
 */
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Frozen;
using System.Collections.Immutable;
using Murder;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Core;
using Murder.Serialization;
using Murder.Utilities;
using Vector4 = Microsoft.Xna.Framework.Vector4;
using Road.Core;
using Road.Core.Graphics;

namespace Road.Services;

public static class ShaderServices
{
    /// <summary>
    /// Length of both colour caches and of the arrays sent to the shader; a layer with more colours
    /// contributes only its first 12.
    /// </summary>
    public const int PaletteSize = 12;
    
    /// <summary>
    /// Returns the nearest value at or below targetValue as Min and the first value above it as
    /// Max, stopping at that larger value, so the pair brackets the target only when the array is
    /// ascending. Example: [0, 0.25, 0.5, 1] with target 0.3 stores 0, then 0.25, meets 0.5 and
    /// returns (0.25, 0.5). With no value at or below, Min is 0; with none above, Max is 1; an
    /// empty array gives (0, 1).
    /// </summary>
    public static (float Min, float Max) GetKeys(ImmutableArray<float> array, float targetValue)
    {
        float? lowestAboveTarget = null;
        float? highestBelowTarget = null;

        foreach (float currentValue in array)
        {
            // Equal values count as below, so a target matching an entry returns that entry as
            // Min.
            if (currentValue <= targetValue)
            {
                // Keeps the nearer of the stored and current candidates; at equal distance the
                // later one replaces it.
                if (lowestAboveTarget.HasValue &&
                    targetValue - currentValue > targetValue - lowestAboveTarget)
                {
                    continue;
                }
                lowestAboveTarget = currentValue;
            }
            else if (currentValue > targetValue)
            {
                if (highestBelowTarget.HasValue && 
                    currentValue - targetValue > highestBelowTarget - targetValue)
                {
                    continue;
                }
                highestBelowTarget = currentValue;                
                break;
            }
        }
        
        return (lowestAboveTarget ?? 0, highestBelowTarget ?? 1);
    }
    
    /// <summary>
    /// Black until the first UpdateFixedPaletteShader call sets it.
    /// </summary>
    public static Color DarkestColor { get; private set; } = Color.Black;
    private static readonly Vector4[] _mainColorCache = new Vector4[PaletteSize];
    private static readonly Vector4[] _maskColorCache = new Vector4[PaletteSize];

    /// <summary>
    /// Returns the live array, not a copy, so its contents change on the next update, and writes by
    /// the caller alter the cache until then.
    /// </summary>
    public static Vector4[] GetLastMainPaletteColorCache()
    {
        return _mainColorCache;
    }

    /// <summary>
    /// Blends the palette layers over the base palette (lowest priority first, so higher ones win),
    /// drops layers whose destruction fade is over, and hands the colours and the mask target to the
    /// fixed palette shader.
    /// </summary>
    public static void UpdateFixedPaletteShader(RenderTarget2D mask, RoadRenderContext render)
    {
        float now = Game.NowUnscaled;
        for (int i = 0; i < PaletteSize; i++)
        {
            // Both caches restart from the base palette on every call, so layer blends do not pile
            // up across frames; the modulo repeats the base colours if there are fewer than 12.
            _mainColorCache[i] = _maskColorCache[i] = ToVector(Palette.Colors[i % Palette.Colors.Length]);
        }

        // The fallback sorts keys from highest to lowest, and walking the array backwards applies
        // the smallest key first and the largest last, so the largest wins. Keys 1, 5, 3 become
        // [5, 3, 1] and are blended 1, 3, 5.
        ImmutableArray<int> order = render.OrderedPaletteLayers ?? render.PaletteLayers.Keys.OrderBy(k => -k).ToImmutableArray();
        for (int o = order.Length - 1; o >= 0; o--)
        {
            // An ordered key with no matching layer is skipped.
            if (!render.PaletteLayers.TryGetValue(order[o], out PaletteLayer layer))
            {
                continue;
            }

            float weight = layer.GetWeight(now);
            if (layer.DestructionTime is float destroyedAt)
            {
                // Fraction of the fade still left. With FadeTime 0.5 and 0.2 seconds since
                // destruction, left is 1 - 0.4 = 0.6, which scales the weight. A non-positive
                // FadeTime gives 0, so the layer is removed on the first update after destruction.
                float left = layer.FadeTime <= 0 ? 0 : 1 - Calculator.Clamp01((now - destroyedAt) / layer.FadeTime);
                if (left <= 0)
                {
                    render.RemovePaletteLayerImmediate(order[o]);
                    continue;
                }
                weight *= left;
            }

            // Layers aimed at any other target are not blended.
            Vector4[]? cache = layer.Target switch { PaletteTarget.Main => _mainColorCache, PaletteTarget.Mask => _maskColorCache, _ => null };
            if (cache is null)
            {
                continue;
            }

            for (int i = 0; i < Math.Min(PaletteSize, layer.Palette.ColorCount); i++)
            {
                // Weight 1 replaces the colour and 0 leaves it; 0.25 moves it a quarter of the way
                // toward the layer colour.
                cache[i] = Vector4.Lerp(cache[i], ToVector(layer.Palette.GetLerpedColor(i)), weight);
            }
        }

        // Picks the main colour with the lowest Rec. 601 luma; the strict comparison keeps the
        // lowest index on ties, and alpha is forced to 1.
        int darkest = 0;
        for (int i = 1; i < PaletteSize; i++)
        {
            if (Luminance(_mainColorCache[i]) < Luminance(_mainColorCache[darkest]))
            {
                darkest = i;
            }
        }
        Vector4 d = _mainColorCache[darkest];
        DarkestColor = new Color(d.X, d.Y, d.Z, 1);

        Effect? shader = Game.Data.CustomGameShaders.Length > 0 ? Game.Data.CustomGameShaders[0] : null;
        // Alpha is dropped; the shader receives RGB arrays of length PaletteSize.
        shader.SetParameter("mainPalette", _mainColorCache.Select(c => new Microsoft.Xna.Framework.Vector3(c.X, c.Y, c.Z)).ToArray());
        shader.SetParameter("maskPalette", _maskColorCache.Select(c => new Microsoft.Xna.Framework.Vector3(c.X, c.Y, c.Z)).ToArray());
        shader.SetParameter("maskTexture", mask);

        static Vector4 ToVector(Color c) => new(c.R, c.G, c.B, c.A);
        static float Luminance(Vector4 c) => 0.299f * c.X + 0.587f * c.Y + 0.114f * c.Z;
    }
}
