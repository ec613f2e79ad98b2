/*
 * When FreezeWorld is added or modified, removes range highlights from every InteractOnButtonPress
 * entity. The cleanup is skipped if any entity in the batch has a freeze with ShowUi set.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Components;
using System.Collections.Immutable;
using Murder.Utilities;
using Bang.Components;
using Murder;
using Murder.Components.Graphics;
using Road;
using Road.Components;
using Road.Services;

namespace Road.Systems.Interactions;

[Watch(typeof(FreezeWorldComponent))]
public class InteractHighlighterCleanupSystem : IReactiveSystem
{
    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        foreach (var entity in entities)
        {
            if (entity.GetFreezeWorld() is FreezeWorldComponent freezeWorld && freezeWorld.ShowUi)
            {
                // A single ShowUi freeze skips the cleanup for the whole batch, not just for that
                // entity.
                return;
            }
        }

        var interactables = world.GetEntitiesWith(typeof(InteractOnButtonPressComponent));
        foreach (var entity in interactables)
        {
            RoadEffectServices.RemoveHighlightOnRange(entity);
        }
    }

    public void OnModified(World world, ImmutableArray<Entity> entities)
    {
        OnAdded(world, entities);
    }

    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {
    }
}
