/*
 * Runs configured interactions when a valid collision enters or leaves this entity; the exit
 * interactions run after a delay. OnMessage filters collision messages, stores the colliding
 * entity in _target and switches to OnEnter or OnExit. Both states run their actions and return to
 * WaitToInteract, an idle state that only waits for a reset.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Core.Physics;
using Murder.Diagnostics;
using Murder.Messages.Physics;
using Road.Messages;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using System.Collections.Immutable;
using Murder.Attributes;

namespace Road.StateMachines;

/// <summary>
/// State machine waits for player to collide with this entity to interact.
/// </summary>
public class InteractOnEnterOnExitAfterSecondsStateMachine : StateMachine
{
    public readonly ImmutableArray<IInteractiveComponent> OnEnterActions = ImmutableArray<IInteractiveComponent>.Empty;

    public readonly ImmutableArray<IInteractiveComponent> OnExitActions = ImmutableArray<IInteractiveComponent>.Empty;

    public readonly OnEnterOnExitKind Kind = OnEnterOnExitKind.Body;
    
    /// <summary>
    /// Seconds OnExit waits before it runs OnExitActions.
    /// </summary>
    public readonly float DelayOnExit;
    
    [CollisionLayer]
    [Tooltip("Only applicable if entities other than player trigger this")]
    public readonly int? TriggerOnLayer;
    
    /// <summary>
    /// Last entity that passed the collision check. Both states share it, and each new valid
    /// collision overwrites it, so exit actions use whichever entity collided most recently when
    /// the delay ends.
    /// </summary>
    private Entity? _target;

    public InteractOnEnterOnExitAfterSecondsStateMachine() : base()
    {
        State(WaitToInteract);
    }

    private IEnumerator<Wait> WaitToInteract()
    {
        yield return Wait.ForMessage<ResetMessage>();
    }
    
    private IEnumerator<Wait> OnEnter()
    {
        if (_target != null)
        {
            foreach (IInteractiveComponent a in OnEnterActions)
            {
                // Each action gets the world, the colliding entity and this entity, in that order.
                a.Interact(World, _target, Entity);
            }
        }
        
        yield return GoTo(WaitToInteract);
    }
    
    private IEnumerator<Wait> OnExit()
    {
        yield return Wait.ForSeconds(DelayOnExit);
        
        if (_target != null)
        {
            foreach (IInteractiveComponent a in OnExitActions)
            {
                a.Interact(World, _target, Entity);
            }
        }
        
        yield return GoTo(WaitToInteract);
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);
        if (message is not OnCollisionMessage msg)
        {
            return;
        }
        Entity? player = World.TryGetUniqueEntityPlayer();
        
        // With no player, -1 is passed in place of the player's id. TriggerOnLayer is forwarded
        // for non-player entities.
        if (!Road.Systems.OnEnterOnExitInteractionSystem.IsValidCollision(World, msg, Entity, Kind, player?.EntityId ?? -1, TriggerOnLayer))
        {
            return;
        }
        
        // Player collisions reuse the player entity already fetched; other entities are looked up
        // by id, which gives null when none is found.
        _target = msg.EntityId == player?.EntityId ? player : World.TryGetEntity(msg.EntityId);
        
        if (_target == null)
        {
            return;
        }
        
        // Any movement other than Enter is handled as an exit.
        if (msg.Movement == CollisionDirection.Enter)
        {
            SwitchState(OnEnter);
            return;
        }
        
        SwitchState(OnExit);
        
    }
}
