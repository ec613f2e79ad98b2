using Murder.Core;
using Murder.Systems;
using Road.Core;

namespace Road.Systems;

/// <summary>
/// Seeds the map floor from tile properties when the map is built.
/// </summary>
class RoadMapInitializerSystem : MapInitializerSystem
{
    /// <summary>
    /// Tiles whose properties are not this game's TileProperties, or whose kind is None, leave the
    /// floor untouched.
    /// </summary>
    protected override void InitializeTile(Murder.Core.Map map, int x, int y, ITileProperties iProperties)
    {
        // This may be different if this game has custom properties
        if (!(iProperties is TileProperties properties))
            return;

        // Process
        if (properties.Kind == FloorKind.Default)
            return;

        map.SetFloorAt(x, y, (int)properties.Kind);
    }    
}
