/*
 * At startup, adds the single entity carrying WindowRefreshTrackerComponent, after checking that
 * none exists yet. The system filters on and watches that component, but its added, modified and
 * removed handlers are empty. Its work is therefore limited to creating that entity.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Interactions;
using Bang.Systems;
using System.Collections.Immutable;
using Murder;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Utilities;
using Road.Services;

namespace Road.Systems.Ui;

[Filter(typeof(WindowRefreshTrackerComponent))]
[Watch(typeof(WindowRefreshTrackerComponent))]
internal class RefreshHudSystem : IReactiveSystem, IStartupSystem
{
    public void Start(Context context)
    {
        // The check runs before adding, so it catches a tracker already present from an earlier
        // start.
        GameLogger.Verify(context.World.TryGetUniqueEntityWindowRefreshTracker() == null, "Why did we already add an window refresh tracker component!?");
        context.World.AddEntity(new WindowRefreshTrackerComponent());
    }

    public void OnModified(World world, ImmutableArray<Entity> entities)
    {
        
    }

    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        
    }

    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {
        
    }
}
