/*
 * Reacts only when an entity's StateWatcherComponent is modified: if the world holds a unique
 * Barduc manager entity, each modified entity is sent a start message, otherwise nothing happens.
 */
using Murder;
using Murder.Components;
using System.Collections.Immutable;
using Bang;
using Bang.Entities;
using Bang.Systems;
namespace Road.Systems;

[Watch(typeof(StateWatcherComponent))]
public class BarducReactionSystem : IReactiveSystem
{
    public void OnAdded(World world, ImmutableArray<Bang.Entities.Entity> entities)
    {

    }

    public void OnModified(World world, ImmutableArray<Bang.Entities.Entity> entities)
    {
        if (world.TryGetUniqueEntityBarducManager() is not Bang.Entities.Entity barducManager)
        {
            return;
        }
        // Every entity in the batch gets its own start message, so several watchers modified in
        // one frame each receive one.
        foreach (var entity in entities)
        {
            entity.SendStartMessage();
        }
    }

    public void OnRemoved(World world, ImmutableArray<Bang.Entities.Entity> entities)
    {
    }
}
