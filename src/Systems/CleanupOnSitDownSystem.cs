/*
 * Hides the sitting player's drop shadow when the sitting component is added. When it is removed,
 * the shadow comes back and a get_up animation event is sent.
 */
using System.Collections.Immutable;
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Systems;
using Murder.Components;
using Road.Components;

namespace Road.Systems;

[Filter(typeof(PlayerComponent))]
[Watch(typeof(IsSittingComponent))]
public class CleanupOnSitDownSystem : IReactiveSystem
{
    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        if (entities.Length == 0)
            return;

        // Only the first entity of the batch is handled, and any further entities in the same call
        // are skipped.
        entities[0].SetDisableDropShadow();
    }

    public void OnModified(World world, ImmutableArray<Entity> entities)
    { }

    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {
        if (entities.Length == 0)
            return;

        var entity = entities[0];
        entity.RemoveDisableDropShadow();
        entity.SendAnimationEventMessage("get_up");
    }
}
