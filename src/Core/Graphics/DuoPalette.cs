/*
 * Holds two color rows, each read from the first pixels of an image under the images folder, and
 * blends them per index by a delta that callers move with SetDelta. ColorCount comes from the
 * start row, so valid indices run from zero to the start image width minus one.
 */
using Microsoft.Xna.Framework.Graphics;
using Murder;
using Murder.Core.Graphics;
using System.IO;

namespace Road.Core.Graphics;

public struct DuoPalette : IDynamicPalette
{
    readonly Color[] _start;
    readonly Color[] _target;
    float _delta;

    public Color[] Start { 
        readonly get => _start;
        init => _start = value;
    }

    public Color[] Target { 
        readonly get => _target;
        init => _target = value;
    }

    public float Delta 
    { 
        readonly get => _delta; 
        private set => _delta = value; 
    }

    public int ColorCount => Start.Length;

    public void SetDelta(float delta)
    {
        Delta = delta;
    }

    public DuoPalette(string startFileName, string targetFilename)
    {
        _delta = 0f;

        var tex = Game.Data.FetchTexture(Path.Join("images", startFileName));
        var tex2 = Game.Data.FetchTexture(Path.Join("images", targetFilename));

        Start = new Color[tex.Width];
        tex.GetData(Start);
        Target = new Color[tex.Width];
        tex2.GetData(Target);
    }

    /// <summary>
    /// A delta of 0 returns Start[index] and 1 returns Target[index]; 0.5 gives the midpoint of the
    /// two colors.
    /// </summary>
    public Color GetLerpedColor(int index)
    {
        return Color.Lerp(Start[index], Target[index], Delta);
    }
}
