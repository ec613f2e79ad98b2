/*
 * Unique holder of the map's respawner settings, starting from RespawnerSettings.Default.
 */
using Bang.Components;

namespace Road.Components;

[Unique]
public readonly struct MapRespawnerPropertiesComponent : IComponent
{
    public readonly RespawnerSettings Settings = RespawnerSettings.Default;

    public MapRespawnerPropertiesComponent()
    {
    }
}
