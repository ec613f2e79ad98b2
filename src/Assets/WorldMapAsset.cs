using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using Murder.Assets;
using Murder.Diagnostics;
using Road.Core;
using Road.Services;

namespace Road.Assets;

/// <summary>
/// Holds information on how the map is organized, mapping each place to its world and area.
/// </summary>
public class WorldMapAsset : GameAsset
{
    public readonly ImmutableDictionary<MapPlaces, MapInfo> WorldMap = ImmutableDictionary<MapPlaces, MapInfo>.Empty;

    /// <summary>
    /// Lazily built lookup from a world guid to its map area.
    /// </summary>
    private Dictionary<Guid, MapAreas>? _worldGuidToMapArea;

    public override char Icon => '\uF279';
    
    public override Vector4 EditorColor => new Vector4(0.23f, 0.9f, 0.4f, 1f);

    public override string EditorFolder => "#\uF279Map";

    [MemberNotNull(nameof(_worldGuidToMapArea))]
    private void InitializeWorldGuidToMap()
    {
        _worldGuidToMapArea = new();
        foreach ((MapPlaces map, MapInfo info) in WorldMap)
        {
            // Places without an area are skipped, so their worlds later resolve to the default
            // area.
            if (!MapServices.PlacesToArea.TryGetValue(map, out MapAreas mapArea))
            {
                GameLogger.Warning($"Missing area for {map}.");
                continue;
            }

            // Indexer assignment, so when two places share a world guid, the one enumerated last
            // wins.
            _worldGuidToMapArea[info.WorldGuid] = mapArea;
        }
    }

    public MapAreas GetMapAreaForWorld(Guid worldGuid)
    {
        // The cache is built on the first lookup only and never rebuilt afterwards.
        if (_worldGuidToMapArea == null) InitializeWorldGuidToMap();

        if (!_worldGuidToMapArea.TryGetValue(worldGuid, out MapAreas mapArea))
        {
            GameLogger.Warning($"Missing area for {worldGuid}.");
            return MapAreas.World; // return the default area
        }

        return mapArea;
    }
}
