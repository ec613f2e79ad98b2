/*
 * Locks the camera on one target while the player is inside this trigger, until they interact with
 * another target. Collision messages drive it. A player entering, when not already triggered and
 * when the blackboard criteria match, sets _triggered and moves to LockCamera. LockCamera follows
 * the lock-on entity, marks the roof entity as having the player inside, and waits for an
 * InteractMessage on the target. Interaction restores normal following and destroys this entity. A
 * player exit before that undoes the roof and camera changes and returns to WaitForTrigger, which
 * clears the flag.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Dialogs;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Messages.Physics;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Bang.Contexts;

namespace Road.Interactions;

/// <summary>
/// Locks the camera until the player interacts with a target.
/// </summary>
public class LockCameraOnAreaUntilInteraction : StateMachine
{
    /// <summary>
    /// Whether it has triggered already.
    /// </summary>
    private bool _triggered = false;

    [Serialize]
    [Tooltip("Where the camera will wait for interaction to unlock.")]
    [Target]
    private readonly string _target = string.Empty;

    [Target]
    [Serialize]
    [Tooltip("Where the camera will lock.")]
    private readonly string _lockOn = string.Empty;

    [Target]
    [Serialize]
    [Tooltip("Roof for Fiona's house.")]
    private readonly string _roof = string.Empty;


    /// <summary>
    /// Checked with BlackboardHelpers.Match on each player entry, and the lock starts only when
    /// they match.
    /// </summary>
    [Serialize]
    [Target]
    private readonly ImmutableArray<CriterionNode> _requirements = ImmutableArray<CriterionNode>.Empty;

    public LockCameraOnAreaUntilInteraction()
    {
        State(WaitForTrigger);
    }

    public IEnumerator<Wait> WaitForTrigger()
    {
        // Clearing the flag here lets a later entry lock again after an exit. Otherwise the state
        // just waits frame by frame.
        _triggered = false;
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }
    
    public IEnumerator<Wait> LockCamera()
    {
        Entity? target = EntityServices.FetchTarget(Entity, World, _target);
        Entity? lockOn = EntityServices.FetchTarget(Entity, World, _lockOn);

        // If any of the three targets can't be found, the state ends before the camera changes,
        // and _triggered stays true.
        if (target is null || lockOn is null)
        {
            yield break;
        }

        // for Fiona house cutscene
        Entity? roof = EntityServices.FetchTarget(Entity, World, _roof);
        if (roof is null)
        {
            yield break;
        }

        var camera = World.GetUniqueEntityCameraFollow();

        camera.SetCameraFollow(true, lockOn);
        
        roof.SetPlayerInside();

        // NOTE: We might not need to keep it locked after interaction. Let's trigger only once for now.
        yield return Wait.ForMessage<InteractMessage>(target);

        camera.SetCameraFollow(true);

        Entity.Destroy();
    }
    
    protected override void OnMessage(IMessage message)
    {
        if (message is OnCollisionMessage enter)
        {
            // Collisions from any entity that is missing or is not the player are ignored.
            var entity = World.TryGetEntity(enter.EntityId);
        
            if (entity is null || !entity.HasPlayer())
            {
                return;
            }
            switch (enter.Movement)
            {
                case CollisionDirection.Exit:
                    // An exit matters only after a lock was triggered. The roof is fetched again
                    // here instead of being kept from LockCamera.
                    if (!_triggered)
                    {
                        return;
                    }

                    Entity? roof = EntityServices.FetchTarget(Entity, World, _roof);
                    roof?.RemovePlayerInside();

                    Entity camera = World.GetUniqueEntityCameraFollow();
                    camera.SetCameraFollow(true);
                    
                    Transition(WaitForTrigger);
                    break;
                case CollisionDirection.Enter:

                    if (_triggered)
                    {
                        return;
                    }
                    
                    if (!BlackboardHelpers.Match(World, _requirements))
                    {
                        return;
                    }

                    _triggered = true;
                    Transition(LockCamera);
                    break;
            }
        }
    }
}
