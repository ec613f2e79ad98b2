/*
 * Cycles a spike trap between open and closed, driven by a ToggleDoor component added to the
 * entity. While open, the entity's collider sits on layer 0 and its child spikes show "opened"
 * with a sort offset. On a toggle, the spikes close one by one, the saved collision layer is
 * restored, and overlapping entities with health, or with a health child, are sent a damage
 * message. Another toggle plays the open animation and returns to the open state. _collisionLayer
 * carries the layer from Opened to Close and Closed.
 */
using Bang;
using Bang.StateMachines;
using Murder.Attributes;
using Murder.Utilities.Attributes;
using Bang.Components;
using Bang.Entities;
using Bang.Interactions;


using Murder.Components;
using Murder.Core.Geometry;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Serialization;
using Murder.Services;
using Murder.Utilities;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Numerics;
using Murder.Assets;

using Murder;
using Road.Messages;
using Road.Services;
using Murder.Assets.Graphics;
using Road.Components;

namespace Road.StateMachines;

public class SpikeTrapStateMachine : StateMachine
{
    /// <summary>
    /// Stagger for closing: each child waits a quarter of this value, so with 6 children and a
    /// delay of 2 s, closing takes 3 s.
    /// </summary>
    [Serialize] readonly float _trapDelay;
    [Serialize] readonly int _ySortCompensationWhenOpen;

    /// <summary>
    /// The machine starts in Opened, which sets this from the collider before anything reads it.
    /// </summary>
    [Serialize, CollisionLayer]
    int _collisionLayer = -1;

    public SpikeTrapStateMachine() 
    {
        State(Opened);
    }

    public IEnumerator<Wait> Close()
    {
        Entity? pickEntityToWait = null;

        // For each spike...
        foreach (Entity child in FetchChildren()) // iterate through all the __Container
        {
            yield return Wait.ForSeconds(_trapDelay / 4);

            // Close the trap.
            if (child.PlaySpriteAnimation("close", "closed") is SpriteComponent s)
            {
                child.SetSprite(s.SetBatch(0));
            }
            
            // The last child to close is the one whose animation end is awaited.
            pickEntityToWait = child;
        }

        // Restoring the saved layer makes the closed trap collide again.
        Entity.SetCollider(Entity.GetCollider().SetLayer(_collisionLayer));
        yield return Wait.NextFrame;

        yield return Wait.ForMessage<AnimationCompleteMessage>(pickEntityToWait);
        
        yield return GoTo(Closed);
    }

    public IEnumerator<Wait> Closed()
    {       
        Entity.SetCollider(Entity.GetCollider().SetLayer(_collisionLayer));
        
        // Damage is dealt on entering Closed, to each overlapping entity found at the trap's
        // position. It goes to the entity itself when it has health, otherwise to a child holding
        // HealthComponent.
        if (Entity.TryGetDamageDealer() is DamageDealerComponent damage)
        {
            var pos = Entity.GetPosition().ToPoint();
            var scale = Entity.FetchScale();
            
            var all = PhysicsServices.GetAllCollisionsAt(World, pos, scale, Entity.GetCollider(),  Entity.EntityId, 8);
            
            foreach (var child in all)
            {
                if (child.HasHealth())
                {
                    child.SendMessage(new DamageReceivedMessage(Entity.EntityId, child.EntityId, pos, damage.Info));
                }
                else
                {
                    var hc = child.TryFetchChildWithComponent<HealthComponent>();
                    if (hc is not null)
                    {
                        hc.SendMessage(new DamageReceivedMessage(Entity.EntityId, hc.EntityId, pos, damage.Info));
                    } 
                }
            }
        }
        
        foreach (Entity child in FetchChildren()) // iterate through all the __Container
        {
            child.PlaySpriteAnimation("closed");
        }


        // Waits for the toggle and removes it, so one ToggleDoor triggers one transition.
        while(!Entity.HasToggleDoor())
        {
            yield return Wait.NextFrame;
        }
        Entity.RemoveToggleDoor();
        
        yield return GoTo(Open);
    }

    public IEnumerator<Wait> Open()
    {
        Entity? pickEntityToWait = null;
        foreach (Entity child in FetchChildren())
        {
            // The first child's "open" animation is the one awaited.
            pickEntityToWait ??= child;
            
            child.PlaySpriteAnimationOnce("open");
        }
        
        yield return Wait.NextFrame;

        yield return Wait.ForMessage<AnimationCompleteMessage>(pickEntityToWait);
        
        yield return GoTo(Opened);
    }

    public IEnumerator<Wait> Opened()
    {
        // The current layer is saved before being set to 0, so Close can restore it.
        _collisionLayer = Entity.GetCollider().Layer;

        Entity.SetCollider(Entity.GetCollider().SetLayer(0));
        foreach ( Entity child in FetchChildren()) // iterate through all the __Container
        {
            // Keep it open
            if (child.PlaySpriteAnimation("opened") is SpriteComponent s)
            {
                child.SetSprite(s.SetBatch(0).WithSort(_ySortCompensationWhenOpen + s.YSortOffset));
            }
        }

        while(!Entity.HasToggleDoor())
        {
            yield return Wait.NextFrame;
        }
        
        Entity.RemoveToggleDoor();

        yield return GoTo(Close);
    }

    /// <summary>
    /// Resolves child ids each time it is iterated; a missing child is logged and skipped.
    /// </summary>
    private IEnumerable<Entity> FetchChildren()
    {
        foreach (var child in Entity.Children)
        {
            var entity = World.TryGetEntity(child);
            if (ReferenceEquals(entity, null))
            {
                GameLogger.Error($"How is the child of the spike trap door null?");
                continue;
            }
            yield return entity;
        }
    }
}
