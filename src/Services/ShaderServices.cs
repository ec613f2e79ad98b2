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

namespace Road.Services;

public static class ShaderServices
{
    public const int PaletteSize = 12;
    
    /// <summary>
    /// Walks the array in order and stops at the first value above the target, so the array must be
    /// sorted ascending. Example: keys [0, 0.3, 0.6, 1] and target 0.5 give (0.3, 0.6).
    /// </summary>
    public static (float Min, float Max) GetKeys(ImmutableArray<float> array, float targetValue)
    {
        float? lowestAboveTarget = null;
        float? highestBelowTarget = null;

        foreach (float currentValue in array)
        {
            if (currentValue <= targetValue)
            {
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
                // Stopping here depends on ascending order, because the first key above the target
                // is then also the closest one.
                break;
            }
        }
        
        // With no key at or below the target Min falls back to 0, and with none above it Max falls
        // back to 1. An empty array gives (0, 1).
        return (lowestAboveTarget ?? 0, highestBelowTarget ?? 1);
    }
    
    public static Color DarkestColor { get; private set; } = Color.Black;
    private static readonly Vector4[] _mainColorCache = new Vector4[PaletteSize];
    private static readonly Vector4[] _maskColorCache = new Vector4[PaletteSize];

    /// <summary>
    /// Returns the live array rather than a copy, so callers see later writes and any change they
    /// make lands in the cache too.
    /// </summary>
    public static Vector4[] GetLastMainPaletteColorCache()
    {
        return _mainColorCache;
    }
}
