/*
 * Fades entities that have both FadeWhenInAreaComponent and OnlyApplyToTargetComponent, depending
 * on whether one chosen target entity is inside their area. When the component is added,
 * ApplyToEntity is called with true and zero duration, so the entity takes that state at once.
 * After that, collision messages from the target call ApplyToEntity with false on enter and true
 * on leave, using the component's duration. DoNotPause keeps this working while the game is
 * paused.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Components;
using Murder.Messages.Physics;
using Murder.Utilities;
using System.Collections.Immutable;

namespace Road.Systems;


[Watch(typeof(FadeWhenInAreaComponent))]
[Filter(typeof(FadeWhenInAreaComponent), typeof(OnlyApplyToTargetComponent))]
[Messager(typeof(OnCollisionMessage))]
[DoNotPause]
internal class FadeWhenTargetInAreaSystem : IMessagerSystem, IReactiveSystem {

    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        foreach (var entity in entities)
        {
            if (entity.TryGetFadeWhenInArea() is FadeWhenInAreaComponent fade)
            {
                FadeWhenInAreaSystem.ApplyToEntity(world, entity, fade, true, 0);
            }
        }
    }

    public void OnMessage(World world, Entity entity, IMessage message)
    {
        var collisionMessage = (OnCollisionMessage)message;
        var fade = entity.GetFadeWhenInArea();
        var collisionEntity = world.TryGetEntity(collisionMessage.EntityId);
        if (collisionEntity is null)
        {
            return;
        }

        float duration = fade.Duration;
        // Without an IdTarget component the target is -1 and every collision is ignored.
        // Collisions from any entity other than the target are ignored as well.
        int target = entity.TryGetIdTarget()?.Target ?? -1;
        if (target == -1 || collisionEntity.EntityId != target) return;
        // Any movement other than Enter is treated as the target leaving the area.
        if (collisionMessage.Movement == CollisionDirection.Enter)
        {
            FadeWhenInAreaSystem.ApplyToEntity(world, entity, fade, false, duration);
        }
        else
        {
            FadeWhenInAreaSystem.ApplyToEntity(world, entity, fade, true, duration);
        }
    }

    public void OnModified(World world, ImmutableArray<Entity> entities)
    {

    }

    public void OnRemoved(World world, ImmutableArray<Entity> entities) { }
}
