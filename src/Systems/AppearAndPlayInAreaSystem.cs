/*
 * Reacts to collisions between a player and an area entity. On enter, the entity is shown and
 * plays its appear animation; on exit, it plays its disappear animation and is set to be destroyed
 * when that animation ends. Newly added entities are passed through the exit path once.
 * ApplyToEntity holds both behaviours and is reused by the reactive and message callbacks.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Messages.Physics;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using System.Collections.Immutable;

namespace Road.Systems;

[Filter<AppearAndPlayInAreaComponent>]
[Messager<OnCollisionMessage>]
[Watch<AppearAndPlayInAreaComponent>]
class AppearAndPlayInAreaSystem : IMessagerSystem, IReactiveSystem
{
    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        foreach (var entity in entities)
        {
            if (entity.TryGetAppearAndPlayInArea() is AppearAndPlayInAreaComponent area)
            {
                ApplyToEntity(entity, area, isExit: true);
            }
        }
    }

    public void OnMessage(World world, Entity entity, IMessage message)
    {
        // The cast relies on the Messager attribute limiting this system to OnCollisionMessage;
        // any other message type would throw InvalidCastException.
        OnCollisionMessage collisionMessage = (OnCollisionMessage)message;
        
        Entity? other = world.TryGetEntity(collisionMessage.EntityId);
        // Only collisions with an entity that has a player component count. The area component can
        // already be gone after an OnlyOnce enter, which ends the effect.
        if (other == null || !other.HasPlayer() ||
                entity.TryGetAppearAndPlayInArea() is not AppearAndPlayInAreaComponent area)
        {
            return;
        }
        
        if (collisionMessage.Movement == CollisionDirection.Enter)
        {
            ApplyToEntity(entity, area, isExit: false);
            return;
        }

        // An exit from a player entity that is no longer active is ignored, so the disappear
        // animation is skipped in that case.
        if (!other.IsActive)
        {
            return;
        }
        
        ApplyToEntity(entity, area, isExit: true);
    }

    public void OnModified(World world, ImmutableArray<Entity> entities)
    {}

    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {
        
    }

    internal static void ApplyToEntity(Entity e, AppearAndPlayInAreaComponent area, bool isExit)
    {
        if (!isExit)
        {
            // Removing the alpha component makes the entity visible before its appear animation
            // plays.
            if (e.HasAlpha())
            {
                e.RemoveAlpha();
            }
            EntityServices.PlaySpriteAnimation(e, area.OnAppear);
        
            // With OnlyOnce, the component is removed, so later collisions stop at the component
            // check in OnMessage.
            if (area.Flags.HasFlag(AppearOnAreaFlags.OnlyOnce))
            {
                e.RemoveAppearAndPlayInArea();
            }
            return;
        }
        
        // With no disappear animation, or an empty one, exit leaves the entity unchanged.
        if (area.OnDisapppear is null || area.OnDisapppear.Value.IsEmpty)
        {
            return;
        }
        
        EntityServices.PlaySpriteAnimation(e, area.OnDisapppear.Value);
        // Both flags are set so the entity is destroyed once the disappear animation completes.
        e.SetDestroyOnAnimationComplete(DestroyOnAnimationCompleteFlags.Destroy | DestroyOnAnimationCompleteFlags.DestroyEntity);
    }
}
