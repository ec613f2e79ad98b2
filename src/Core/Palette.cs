/*
 * Fixed game palette held twice: as engine Color values parsed from hex strings and as Vector3 RGB
 * triples in the 0 to 1 range, for code that needs raw vectors.
 */
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Microsoft.Xna.Framework;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Utilities;
using Road.Core;
using System.Text.Json;
using Color = Murder.Core.Graphics.Color;

namespace Road.Core;

public static class Palette
{
    public static readonly Color[] Colors = [
        Color.FromHex("000000"),
        Color.FromHex("2c2c4d"),
        Color.FromHex("494d7e"),
        Color.FromHex("706a9c"),
        Color.FromHex("9f9fd6"),
        Color.FromHex("ebb9e4"),
        Color.FromHex("fff7db"),
        Color.FromHex("76fff4"),
        Color.FromHex("ff6eed"),
        Color.FromHex("89ae80"),
        Color.FromHex("6b1336"),
        Color.FromHex("692e61"),
        Color.FromHex("a42f27"),
    ];

    /// <summary>
    /// Parallel to Colors: both arrays have 13 entries and index i in one holds the matching color
    /// of index i in the other, so adding or reordering a color means editing both.
    /// </summary>
    public static readonly Vector3[] ColorsVector3 = [
        new Vector3(0f/256, 0f / 256, 0f / 256),
        new Vector3(44f/256, 44f / 256, 77f / 256),
        new Vector3(73f/256, 77f / 256, 126f / 256),
        new Vector3(112f/256, 106f / 256, 156f / 256),
        new Vector3(159f/256, 159f / 256, 214f / 256),
        new Vector3(235f/256, 185f / 256, 228f / 256),
        new Vector3(255f/256, 247f / 256, 219f / 256),
        new Vector3(118f/256, 255f / 256, 244f / 256),
        new Vector3(1f, 0.43f, 0.93f),
        new Vector3(0.537f, 0.682f, 0.502f),
        new Vector3(0.4196f, 0.0745f, 0.2118f),
        new Vector3(0.4118f, 0.1804f, 0.3804f),
        new Vector3(0.6431f, 0.1843f, 0.1529f),
    ];
}
