using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Murder.Diagnostics;
using Murder.Services;

namespace Road.Data;

/// <summary>
/// Holds render state shared across the game, chiefly the cached palette lookup texture, and owns
/// its disposal.
/// </summary>
public class RenderContextSharedData : IDisposable
{
    public enum FixedPaletteTechinique
    {
        //
        // Summary:
        //     Uses a a vec3 array on the shader with a lossy loop search to find the closest
        //     color. This is the most accurante to vanilla behavior but it's also the most
        //     expensive.
        Search,
        //
        // Summary:
        //     Uses a Texture3D that stores only the LUT index on the red channel (8 bits).
        //     This will use nearest neighbor without alpha identification, which means transparency
        //     must be preset or computed ahead of time into the LUT.
        LUT_RedChannel,
        //
        // Summary:
        //     Uses a Texture3D that stores only the LUT index on the alpha channel (4 bits)
        //     and the original value on the red channel that will be used for transparency.
        LUT_AlphaChannel,
        //
        // Summary:
        //     Skips Shader and uses a render target to directly map out the raw LUT.
        LUT_Debug,
        //
        // Summary:
        //     Same as above but using the alpha channel.
        LUT_Debug_Alpha,
        //
        // Summary:
        //     Render without Postfx.
        Passthrough
    }

    private Texture3D? _cachedPaletteLut = null;

    /// <summary>
    /// Maps each quantised RGB colour to its nearest palette index; the result is cached until
    /// force is set.
    /// </summary>
    public Texture3D? GetOrGeneratePaletteLUT(GraphicsDevice device, Vector3[] palette, int resolution = 32, bool force = false)
    {
        if (_cachedPaletteLut != null && !force)
        {
            // Return cached reference.
            return _cachedPaletteLut;
        }

        // Dispose of old reference if it exists.
        _cachedPaletteLut?.Dispose();

        // The 3D texture holds resolution³ texels, so 32 gives 32768 and the 96 default for
        // LUTPaletteResolution gives 884736.
        _cachedPaletteLut = new Texture3D(device, resolution, resolution, resolution, false, LUTSurfaceFormat);

        // Cache the resolution so we can use it in the renderer.
        LUTPaletteResolution = resolution;

        // The palette must have at least two entries, since later steps divide by palette.Length -
        // 1.
        var indexMap = new int[resolution * resolution * resolution];

        // Linear search for each RGB combination.
        for (int r = 0; r < resolution; r++)
        {
            for (int g = 0; g < resolution; g++)
            {
                for (int b = 0; b < resolution; b++)
                {
                    // Blue runs along the fastest axis, matching the b + g*res + r*res² layout
                    // written below.
                    var rgb = new Vector3((float)b / (resolution - 1), (float)g / (resolution - 1), (float)r / (resolution - 1));

                    // Compute LUT idx.
                    int minIdx = 0;
                    float minDistance = float.MaxValue;
                    // Starts at 1, so palette entry 0 is never chosen as a nearest colour; with
                    // one entry every texel is index 0.
                    for (int i = 1; i < palette.Length; i++)
                    {
                        var distance = Vector3.DistanceSquared(rgb, palette[i]);
                        if (distance < minDistance)
                        {
                            minIdx = i;
                            minDistance = distance;
                        }
                    }

                    // Flat index of texel (b, g, r); for resolution 32, (1, 2, 3) lands at 1 + 64
                    // + 3072 = 3137.
                    indexMap[b + g * resolution + r * resolution * resolution] = minIdx;
                }
            }
        }

        // Set the LUT index map as an RGB texture.
        switch (LUTSurfaceFormat)
        {
            case SurfaceFormat.Alpha8:
                {
                    var pixels = new byte[resolution * resolution * resolution];
                    for (int i = 0; i < indexMap.Length; i++)
                    {
                        // Normalises the index to 0–255 with rounding; with 5 colours, index 2
                        // becomes 128.
                        pixels[i] = (byte)Math.Round(indexMap[i] * 255d / (palette.Length - 1));
                    }
                    _cachedPaletteLut.SetData(pixels);
                    break;
                }
            case SurfaceFormat.HalfSingle:
                {
                    var pixels = new Half[resolution * resolution * resolution];
                    for (int i = 0; i < indexMap.Length; i++)
                    {
                        // Stores the index as a 0–1 fraction; with 5 colours, index 2 becomes 0.5.
                        pixels[i] = (Half)((float)indexMap[i] / (palette.Length - 1));
                    }
                    _cachedPaletteLut.SetData(pixels);
                    break;
                }

            case SurfaceFormat.Single:
                {
                    var pixels = new float[resolution * resolution * resolution];
                    for (int i = 0; i < indexMap.Length; i++)
                    {
                        pixels[i] = (float)indexMap[i] / (palette.Length - 1);
                    }
                    _cachedPaletteLut.SetData(pixels);
                    break;
                }
            case SurfaceFormat.Color:
                {
                    // This is our native format (it's what Pyxel Edit, etc uses).
                    var pixels = new Color[resolution * resolution * resolution];
                    for (int i = 0; i < indexMap.Length; i++)
                    {
                        // Integer division happens first, so with 5 colours the step is 63 and
                        // index 4 gives 252, not 255.
                        byte value = (byte)(indexMap[i] * (255 / (palette.Length - 1)));
                        pixels[i] = new Color(value, value, value, value);
                    }
                    _cachedPaletteLut.SetData(pixels);
                    break;
                }
            case SurfaceFormat.Vector2:
                {
                    // Used for LUT_AlphaChannel.
                    var pixels = new Vector2[resolution * resolution * resolution];
                    for (int i = 0; i < indexMap.Length; i++)
                    {
                        float value = (float)indexMap[i] / (palette.Length - 1);
                        // Both channels carry the same normalised index.
                        pixels[i] = new Vector2(value, value);                        
                    }
                    _cachedPaletteLut.SetData(pixels);
                    break;

                }
            default:
                {
                    // Any other surface format, default to a byte per pixel.
                    var pixels = new byte[resolution * resolution * resolution];
                    for (int i = 0; i < indexMap.Length; i++)
                    {
                        // Same integer step as the Color case, so the top index may fall short of
                        // 255.
                        pixels[i] = (byte)(indexMap[i] * (255 / (palette.Length - 1)));
                    }
                    _cachedPaletteLut.SetData(pixels);
                    break;
                }
        }

        return _cachedPaletteLut;
    }


    public FixedPaletteTechinique UseLUTPalette = FixedPaletteTechinique.LUT_RedChannel;
    public SurfaceFormat LUTSurfaceFormat = SurfaceFormat.HalfSingle;

    public int LUTPaletteResolution { get; private set; } = 96;

    /// <summary>
    /// Read as a flag that the palette output needs rebuilding; it starts true so the first frame
    /// builds it.
    /// </summary>
    public bool FixedPaletteDirty = true;

    public void Dispose()
    {
        _cachedPaletteLut?.Dispose();
    }

    /// <summary>
    /// Called when the shader quality preference has changed.
    /// </summary>
    internal void UpdateShaderQuality()
    {
        var quality = RoadGame.Preferences.ShaderQuality;
        switch (quality)
        {
            // Qualities not listed here leave the current technique unchanged.
            case ShaderQuality.H264:
                {
                    RoadGame.RenderContextSharedData.UseLUTPalette = FixedPaletteTechinique.Search;
                    break;
                }
            case ShaderQuality.Cheaper:
                {
                    RoadGame.RenderContextSharedData.UseLUTPalette = FixedPaletteTechinique.LUT_RedChannel;
                    break;
                }
        }
    }
}
