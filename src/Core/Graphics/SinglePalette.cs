/*
 * A fixed palette that implements the same dynamic-palette interface but ignores delta, so every
 * lookup returns the stored color. Merge and Bake turn other palettes into this form by sampling
 * each index once: Merge averages two palettes, and Bake freezes one at whatever delta it holds
 * when called. Instances can also be built from an image's pixels or from float RGB vectors.
 */
using Microsoft.Xna.Framework.Graphics;
using Murder;
using System.IO;

namespace Road.Core.Graphics;

public readonly struct SinglePalette : IDynamicPalette
{
    public Microsoft.Xna.Framework.Color[] Colors { get; init; }

    public int ColorCount => Colors.Length;

    /// <summary>
    /// There is nothing to blend, so the delta is discarded.
    /// </summary>
    public void SetDelta(float delta) {  }

    public Murder.Core.Graphics.Color GetLerpedColor(int index)
    {
        return (Murder.Core.Graphics.Color)Colors[index];
    }

    /// <summary>
    /// The loop runs over first's count, so second needs at least that many colors; lerping at 0.5
    /// takes the midpoint of each pair.
    /// </summary>
    public static SinglePalette Merge(IDynamicPalette first, IDynamicPalette second)
    {
        var colors = new Microsoft.Xna.Framework.Color[first.ColorCount];
        for (int i = 0; i < first.ColorCount; i++)
        {
            colors[i] = (Microsoft.Xna.Framework.Color)Murder.Core.Graphics.Color.Lerp(first.GetLerpedColor(i), second.GetLerpedColor(i), 0.5f);
        }

        return new SinglePalette {
            Colors = colors
        };
    }

    internal static SinglePalette Bake(IDynamicPalette current)
    {
        var colors = new Microsoft.Xna.Framework.Color[current.ColorCount];
        for (int i = 0; i < current.ColorCount; i++)
        {
            colors[i] = (Microsoft.Xna.Framework.Color)current.GetLerpedColor(i);
        }

        return new SinglePalette
        {
            Colors = colors
        };
    }

    public SinglePalette(string texturePath)
    {
        var tex = Game.Data.FetchTexture(Path.Join("images", texturePath));
        Colors = new Microsoft.Xna.Framework.Color[12];
        tex.GetData(Colors);
    }

    public SinglePalette(Microsoft.Xna.Framework.Vector3[] colors)
    {
        Colors = new Microsoft.Xna.Framework.Color[colors.Length];
        for (int i = 0; i < colors.Length; i++)
        {
            Colors[i] = new Microsoft.Xna.Framework.Color(colors[i]);
        }
    }
}
