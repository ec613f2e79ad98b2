/*
 * Tile property data that carries only a floor kind, which defaults to FloorKind.Default.
 */
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Physics;
using Murder.Diagnostics;
using Murder.Utilities;
using System.Text.Json.Serialization;

namespace Road.Core;

public readonly struct TileProperties : ITileProperties
{
    public readonly FloorKind Kind = FloorKind.Default;

    public TileProperties() { }
}
