using Bang;
using Murder;
using Murder.Assets;
using Murder.Core;

namespace Road.Assets;

/// <summary>
/// Runs the world events assets' preparation on a world that is already built, as building a world
/// does.
/// </summary>
public static class WorldEventsTracker
{
    public static void PreprocessWorldEvents(World world, CreateWorldFlags flags)
    {
        foreach (GameAsset asset in Game.Data.FilterAllAssets(typeof(WorldEventsAsset)).Values)
        {
            ((WorldEventsAsset)asset).Preprocess(world, flags);
        }
    }
}
