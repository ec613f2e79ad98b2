/*
 * Adds a single story watcher entity at startup. Each time that watcher component is modified, the
 * system tells the routine manager entity, if one exists, that rules have changed. Adding or
 * removing the watcher does nothing.
 */
using System.Collections.Immutable;
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Components;

namespace Road.Systems;

[Filter(typeof(StoryWatcherComponent))]
[Watch(typeof(StoryWatcherComponent))]
class StoryParameterTrackerSystem : IStartupSystem, IReactiveSystem
{
    public void Start(Context context)
    {
        context.World.AddEntity(new StoryWatcherComponent());
    }

    public void OnAdded(World world, ImmutableArray<Entity> entities)
    { }
    public void OnModified(World world, ImmutableArray<Entity> entities)
    {
        world.TryGetUniqueEntityRoutineManager()?.SendOnRuleChangedMessage();
    }

    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    { }
}
