/*
 * Marks each newly added plant tile wet at the current save time when it is raining, so tiles
 * created during rain start out watered; in dry weather, and on modification or removal, nothing
 * happens.
 */
using Bang.Components;
using Bang.Entities;
using Bang.Systems;
using Bang;
using Bang.Contexts;
using Road.Components;
using Road.Services;
using System.Collections.Immutable;

namespace Road.Systems;

[Filter(typeof(IsPlantTileComponent))]
[Watch(typeof(IsPlantTileComponent))]
public class WetWatcherForPlantTileSystem : IReactiveSystem
{
    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        var save = SaveServices.GetOrCreateSave();
        if (save.Raining > 0)
        {
            foreach (var e in entities)
            {
                e.SetWet(save.Time);
            }
        }
    }

    public void OnModified(World world, ImmutableArray<Entity> entities) { }

    public void OnRemoved(World world, ImmutableArray<Entity> entities) { }
}
