/*
 * All three reactive callbacks for RuleWatcherComponent go through one Check method, so added,
 * modified and removed watchers are handled the same way.
 */
using Bang;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using System.Collections.Immutable;

namespace Road.Systems;

[Watch(typeof(RuleWatcherComponent))]
public class CheckStoryBlackboardStateSystem : IReactiveSystem
{
    public void OnAdded(World world, ImmutableArray<Bang.Entities.Entity> entities)
    {
        Check();
    }

    public void OnModified(World world, ImmutableArray<Bang.Entities.Entity> entities)
    {
        Check();
    }

    public void OnRemoved(World world, ImmutableArray<Bang.Entities.Entity> entities)
    {
        Check();
    }

    private void Check()
    {
    }
}
