/*
 * Runs an enemy as a coroutine state machine. It idles, polling for a nearby target, then chases
 * it, alternating melee swings with a leap that latches onto the target and adds a buff through
 * the save. When patience runs out it can throw its head and run around. Routines share state
 * through fields: _target is picked in Idle and re-fetched every frame, _lastGrab gates the leap
 * cooldown, and _patience counts down toward the head throw and is raised by hits. Early exits to
 * Idle rely on Idle resetting the animation overload, the agent and _canBeStunned.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Numerics;
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Ai;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;

namespace Road.StateMachines.Enemies;

/// <summary>
/// HoldPlayer sends these two events: "grab" on a successful latch and "pounce_miss" when the leap
/// ends without one.
/// </summary>
[EventMessages("grab","pounce_miss")]
public class EnemyFragment : EnemyStateMachine
{
    /// <summary>
    /// Buff added to the target through the save on a grab; while the save has it, neither kind of
    /// leap starts and a landing leap won't latch.
    /// </summary>
    [GameAssetId<BuffAsset>, ShowInEditor, Serialize]
    private readonly Guid _boundBuff = Guid.Empty;
    
    /// <summary>
    /// Applied as the corpse prefab only once Head has finished regrowing.
    /// </summary>
    [GameAssetId<PrefabAsset>, ShowInEditor, Serialize]
    private readonly Guid _corpse = Guid.Empty; 
    
    [ShowInEditor, Serialize] 
    private readonly AssetRef<PrefabAsset> _headAsset;

    [ShowInEditor, Serialize] 
    private readonly AssetRef<PrefabAsset> _gooAsset;

    /// <summary>
    /// Overwritten on every entry to Chase. Attack raises it to at least 10 on a hit, and ThrowHead
    /// pushes it to 100 so the throw doesn't retrigger on the next frame.
    /// </summary>
    [ShowInEditor, Serialize]
    private float _patience;
        
    [ShowInEditor, Serialize]
    private readonly bool _canMultiply;

    private bool _canBeStunned = true; // Cannot be interrupted by a stun for a while after being spawned
    /// <summary>
    /// Starting at -1 means the first leap needs Game.Now above 5: at Now = 3, 3 - (-1) = 4, which
    /// is not over the 6 second cooldown.
    /// </summary>
    private float _lastGrab = -1;
    private float _lastStun; // Used to not trigger multiple stuns in 1 frame

    public EnemyFragment() : base()
    {
        // The machine starts in Idle.
        State(Idle);
    }

    private IEnumerator<Wait> Head()
    {
        // Stuns stay off while grounded and regrowing; they are turned back on only after the grow
        // animation completes.
        _canBeStunned = false;
        Entity.PlayAnimationOverload(["head_ground", "head_grounded"], AnimationOverloadProperties.Loop
            | AnimationOverloadProperties.IgnoreProgress);
        
        // Stays grounded 6 to 8 seconds: 5 plus a float between 1 and 3.
        yield return Wait.ForSeconds(5 + Game.Random.NextFloat(1, 3));
        Entity.SetTemporaryInvulnerability(0.8f);
        if (Entity.TryFetchChild("Health") is {} health &&
            health.TryGetHealth() is {} healthComponent)
        {
            // Heals by the full MaxHealth and floats a "+MaxHealth" text at the entity.
            healthComponent = health.GetHealth();
            CombatServices.SpawnTextEffect(World, $"+{healthComponent.MaxHealth}", Entity.GetGlobalPosition(), Palette.Colors[9]);
            health.SetHealth(healthComponent.Heal(healthComponent.MaxHealth));
        }

        EntityServices.PlayAnimationOverload(Entity, "head_grow", AnimationOverloadProperties.FlipY
            | AnimationOverloadProperties.IgnoreProgress);

        // One frame passes before the wait starts, so the AnimationCompleteMessage it waits for
        // comes after the new overload is applied.
        yield return Wait.NextFrame;
        yield return Wait.ForMessage<AnimationCompleteMessage>();
        _canBeStunned = true;
        Entity.SetHasCorpse(_corpse);

        yield return GoTo(Idle);
    }

    private IEnumerator<Wait> Idle()
    {
        // Resetting these here also undoes HoldPlayer's disabled agent and stun lock when it bails
        // out to Idle.
        _canBeStunned = true;
        Entity.RemoveAnimationOverload();
        Entity.RemoveDisableAgent();

        while (true)
        {
            if (SearchForTargetNearby(Factions.Enemies) is { } target)
            {
                _target = target;
                // With the 0.5 second poll, a target is chased between half a second and a second
                // after it comes in range.
                yield return Wait.ForSeconds(0.5f);
                yield return GoTo(Chase);
            }

            yield return Wait.ForSeconds(0.5f);
        }
    }

    private IEnumerator<Wait> Chase()
    {
        Entity.RemoveAnimationOverload();
        Entity.RemoveDisableAgent();
        Entity.SetAgentSpeedMultiplier(2, Game.Random.NextFloat(1, 1.4f));
        
        const float AttackCooldown = 6f;
        const float MinDistanceMultiply = 80f;
        const float MinDistanceAttackTarget = 20f;

        var save = SaveServices.GetOrCreateSave();
        // Re-rolled on every entry, including after each Stun.
        _patience = 5 + Game.Random.Next(3, 10);
        // Separate timer, re-rolled after each leap. It gates the long-range leap and triggers the
        // gloom emote.
        float nextVerbalPatience = 5 + Game.Random.Next(3, 10);

        while (true)
        {
            // Get entity
            if (World.TryGetEntity(_target) is not { } target)
            {
                // A lost target sends the enemy back to polling in Idle.
                yield return GoTo(Idle);
                yield break;
            }
            var targetPosition = target.GetGlobalPosition();
            var myselfPosition = Entity.GetGlobalPosition();

            // No LoS
            if (targetPosition.DistanceCheck(myselfPosition, MinDistanceAttackTarget * 2) && 
                PhysicsServices.Raycast(World, myselfPosition, targetPosition, 81, 
                        [Entity.EntityId], out _))
            {
                // Within 40 units (twice the attack range) and with the raycast on mask 81
                // reporting a hit, it moves straight at the target. Otherwise it uses A*.
                Entity.SetMoveTo(targetPosition, 2.0f, 4.0f);
            }
            else
            {
                Entity.SetPathfind(targetPosition, PathfindAlgorithmKind.Astar);
            }

            // True once 6 seconds have passed since HoldPlayer last started.
            bool patienceIsUp = Game.Now - _lastGrab > AttackCooldown;
            // A long-range leap needs the timer elapsed, no bound buff on the save, the cooldown
            // over and the target within 40 units.
            if (nextVerbalPatience <= 0 && !save.HasBuff(_boundBuff) && patienceIsUp &&
                myselfPosition.DistanceCheck(targetPosition, MinDistanceAttackTarget * 2))
            {
                // Grapple hook!
                 nextVerbalPatience = 5 + Game.Random.Next(3, 10);
                // After the leap, continue skips the melee check and the timer decrements for this
                // pass.
                yield return Wait.ForRoutine(HoldPlayer());
                continue;
            }

            // Attacking
            if (myselfPosition.DistanceCheck(targetPosition, MinDistanceAttackTarget))
            {
                // Inside 20 units, it leaps 60% of the time when allowed. Otherwise it swings at
                // the position captured this frame.
                if (!save.HasBuff(_boundBuff) && Game.Random.TryWithChanceOf(0.6f) && patienceIsUp)
                {
                    nextVerbalPatience = 5 + Game.Random.Next(3, 10);
                    yield return Wait.ForRoutine(HoldPlayer());
                }
                else
                {
                    yield return Wait.ForRoutine(Attack(targetPosition));
                }
            }

            // Fires only on the frame the timer crosses zero: at 0.01 with DeltaTime 0.016 it
            // emotes, and the next frame starts below zero, so it doesn't repeat.
            if (nextVerbalPatience > 0 && nextVerbalPatience - Game.DeltaTime <= 0)
            {
                RoadDialogueServices.PlayGloomEmote(Entity, World);
            }

            nextVerbalPatience -= Game.DeltaTime;
            _patience -= Game.DeltaTime;

            // The head throw needs _canMultiply, exhausted patience and the target within 80
            // units. FreakOut returns to the position read on this frame.
            if (_canMultiply && _patience <= 0 && myselfPosition.DistanceCheck(targetPosition, MinDistanceMultiply))
            {
                yield return Wait.ForRoutine(ThrowHead());
                yield return Wait.ForRoutine(FreakOut(myselfPosition));
                Entity.RemoveAnimationOverload();
            }

            yield return Wait.NextFrame;
        }
    }

    /// <summary>
    /// Runs around in random directions, returning to the starting position after each run.
    /// </summary>
    /// <param name="startingPos">Where to return after each run.</param>
    private IEnumerator<Wait> FreakOut(Vector2 startingPos)
    {
        Entity.StopMoving();
        Entity.SetAgentSpeedMultiplier(1, 2);
        // Four runs, each a 1.3 second impulse in one random direction followed by pathfinding
        // back to within 10 units of startingPos.
        int walkPoints = 4; // Times the baby's breath will run around confusedly
        while (walkPoints-- > 0)
        {
            var randomDirection = Game.Random.Direction();
            var wanderDuration = 1.3f;
            while(wanderDuration > 0)
            {
                // Refreshed every frame of the run and of the return, and once more at the end.
                _lastStun = Game.Now;
                Entity.SetAgentImpulse(randomDirection);
                wanderDuration -= Game.DeltaTime;
                yield return Wait.NextFrame;
            }
		
            Entity.SetPathfind(startingPos, PathfindAlgorithmKind.Astar);
            while(!startingPos.DistanceCheck(Entity.GetGlobalPosition(), 10f))
            {
                _lastStun = Game.Now;
                yield return Wait.NextFrame;
            }
            Entity.StopMoving();
        }
		
        Entity.StopMoving();
        Entity.RemoveAgentSpeedMultiplier();
		
        Entity.PlayAnimationOverload("headless_recover", AnimationOverloadProperties.FlipY
                                                             | AnimationOverloadProperties.IgnoreProgress);
        yield return Wait.NextFrame;
        yield return Wait.ForMessage<AnimationCompleteMessage>();
        // Squishes on recovery and holds half a second before Chase resumes.
        Entity.SetSquish(EaseKind.QuadOut, Game.Now, 0.5f, 0.2f);
        yield return Wait.ForSeconds(0.5f);
        _lastStun = Game.Now;
    }

    /// <summary>
    /// The baby's breath version of FreakOut
    /// </summary>
    private IEnumerator<Wait> FreakOutAndDie()
    {
        Entity.PlayAnimationOverload(["headless_run_s"], AnimationOverloadProperties.Loop | AnimationOverloadProperties.IgnoreProgress);
        Entity.StopMoving();
        Entity.SetAgentSpeedMultiplier(1, 1.8f);
        Vector2 startingPos = Entity.GetGlobalPosition();
        // Between 2 and 4 runs, depending on Next's upper bound, each lasting 0.5 to 1.2 seconds.
        int walkPoints = Game.Random.Next(2, 4);
        while (walkPoints-- > 0)
        {
            var randomDirection = Game.Random.Direction();
            var wanderDuration = Game.Random.NextFloat(0.5f, 1.2f);
            while(wanderDuration > 0)
            {
                Entity.SetAgentImpulse(randomDirection);
                wanderDuration -= Game.DeltaTime;
                yield return Wait.NextFrame;
            }
		
            Entity.SetPathfind(startingPos, PathfindAlgorithmKind.Astar);
            while(!startingPos.DistanceCheck(Entity.GetGlobalPosition(), 10f))
            {
                yield return Wait.NextFrame;
            }
        }
		
        Entity.StopMoving();
        Entity.RemoveAgentSpeedMultiplier();
        // Removing the agent, push-away, shadow and collider leaves only the death animation.
        Entity.RemoveAgent();

        Entity.RemovePushAway();
        Entity.RemoveDropShadow();
        Entity.RemoveCollider();
        Entity.PlayAnimationOrSprite(["die", "dead"], AnimationOverloadProperties.IgnoreProgress);
        yield return Wait.NextFrame;
        yield return Wait.ForMessage<AnimationCompleteMessage>();
        // Wait.Stop ends the state machine after the death animation completes.
        yield return Wait.Stop;
    }

    private const float AnimationCoolDown = 3f;
    private IEnumerator<Wait> HoldPlayer()
    {
        // Starts the 6 second cooldown that Chase checks through patienceIsUp.
        _lastGrab = Game.Now;
        _canBeStunned = false;
        Entity.SetSquish(EaseKind.QuadOut, Game.Now, 0.5f, 0.2f);

        // Jumping towards the player
        Entity.PlayAnimationOverload("jump", AnimationOverloadProperties.Loop | AnimationOverloadProperties.IgnoreProgress);
        // The agent is disabled so the velocity set below drives the leap instead of steering.
        Entity.SetDisableAgent();

        bool added = false;
        var save = SaveServices.GetOrCreateSave();

        if (World.TryGetEntity(_target) is not { } target)
        {
            yield return GoTo(Idle); // Wander around desperately looking for you again
            yield break;
        }

        var position = Entity.GetGlobalPosition();
        var targetPosition = target.GetGlobalPosition();

        // Launches at 150 units toward the target and lifts the entity vertically for the jump
        // arc.
        Entity.SetVelocity((targetPosition - position).NormalizedWithSanity() * 150);
        // Set a sudden jump to the player's position
        Entity.SetVerticalPosition(4f, -50, true);

        // The airborne phase lasts until the Manhattan speed drops to 30 or below. The friction
        // set each frame slows it down.
        while (Entity.TryGetVelocity() is { } v && v.Velocity.Manhattan() > 30)
        {
            if (World.TryGetEntity(_target) is not { } t2)
            {
                yield return GoTo(Idle); // Wander around desperately looking for you again
                yield break;
            }

            var p1 = Entity.GetGlobalPosition();
            var p2 = t2.GetGlobalPosition();

            // A dashing target, or one whose Health child is temporarily invulnerable, counts as
            // dodging and can't be latched.
            var dashing = t2.HasDashing();
            var tHealth = t2.TryFetchChild("Health");
            if (tHealth != null && tHealth.HasTemporaryInvulnerability())
            {
                dashing = true;
            }

            // Don't continue to attempt to reach the player
            Entity.SetFriction(0.04f);
            // Bite!
            if (!dashing && !save.HasBuff(_boundBuff) && p1.DistanceCheck(p2, 10f))
            {
                added = true;
                break;
            }

            yield return Wait.NextFrame;
        }

        // Mirrors the grab and stand_up animations when the facing direction is flipped.
        var overloadProperties = Entity.GetFacing().Direction.Flipped() ? AnimationOverloadProperties.FlipX : 0;
        if (added)
        {
            Entity.SendAnimationEventMessage("grab");
            Entity.PlayAnimationOverload("grab", AnimationOverloadProperties.Loop | AnimationOverloadProperties.IgnoreProgress | overloadProperties);
            if (World.TryGetEntity(_target) is { } target2)
            {
                save.AddBuff(World, target2, _boundBuff, true);
            }

            // Pins the enemy 3 units below the target's position every frame for 3 seconds.
            float grabbedDuration = AnimationCoolDown;
            while(grabbedDuration > 0)
            {
                grabbedDuration -= Game.DeltaTime;
                if (World.TryGetEntity(_target) is not { } t1)
                {
                    yield return GoTo(Idle); // Wander around desperately looking for you again
                    yield break;
                }
                var twp = t1.GetGlobalPosition() + new Vector2(0f, 3f);
                Entity.SetPosition(twp);
                yield return Wait.NextFrame;
            }
        }
        else
        {
            Entity.SendAnimationEventMessage("pounce_miss");
        }

        // Land back on the floor
        Entity.SetSquish(EaseKind.QuadOut, Game.Now, 0.5f, 0.2f);
        // Both a hit and a miss land here: squish, stand_up, one second, then movement and stuns
        // are restored.
        Entity.PlayAnimationOverload("stand_up", AnimationOverloadProperties.IgnoreProgress | overloadProperties);
        yield return Wait.ForSeconds(1);
        Entity.RemoveFlipSprite();
        Entity.RemoveAnimationOverload();
        Entity.RemoveDisableAgent();
        _canBeStunned = true;
    }

    private IEnumerator<Wait> Stun()
    {
        Entity.StopMoving();
        Entity.SetSquish(EaseKind.QuadOut, Game.Now, 0.5f, 0.2f);
        // We can either be too lazy to properly stun, or fall gracefully
        if (Game.Random.FlipACoin())
        {
            Entity.SetStun(Game.Now, Game.Now + 2);
            Entity.PlayAnimationOverload("fall", AnimationOverloadProperties.IgnoreProgress);
            yield return Wait.NextFrame;
            yield return Wait.ForMessage<AnimationCompleteMessage>(1);

            Entity.PlayAnimationOverload("stand_up", AnimationOverloadProperties.IgnoreProgress);
            yield return Wait.NextFrame;
            yield return Wait.ForMessage<AnimationCompleteMessage>(1);
        }
        else
        {
            Entity.SetStun(Game.Now, Game.Now + 1);
            yield return Wait.ForMessage<AnimationCompleteMessage>(1);
        }

        // Returns to Chase, which re-rolls both timers.
        yield return GoTo(Chase);
    }

    // Hit the player if they're nearby
    private IEnumerator<Wait> Attack(Vector2 targetPosition)
    {
        // Faces the position captured by Chase, not the target's current one.
        var facingDirection = DirectionHelper.FromVector(targetPosition - Entity.GetGlobalPosition());
        Entity.SetFacing(facingDirection);
        Entity.StopMoving();

        Entity.PlayAnimationOverload("attack", AnimationOverloadProperties.FlipY);
        // A 0.56 second wind-up passes before the hitbox turns on.
        yield return Wait.ForSeconds(0.56f);
        var damage = Entity.TryFetchChild("damage");

        if (damage != null)
        {
            damage.Activate();
            // The hitbox sits 16 units out in the facing direction and stays active for 0.1
            // seconds.
            damage.SetPosition(DirectionHelper.ToVector(facingDirection) * 16);

            var damageDuration = 0.1f;
            while(damageDuration > 0)
            {
                if (damage.HasDamageHit())
                {
                    // Landing a hit keeps at least 10 seconds of patience, which delays the head
                    // throw.
                    _patience = MathF.Max(_patience, 10);
                }
                damageDuration -= Game.DeltaTime;
                yield return Wait.NextFrame;
            }

            damage.Deactivate();
        }

        // A 0.9 second recovery follows even when the entity has no "damage" child.
        yield return Wait.ForSeconds(0.9f);
    }
    
    // Throws his head
    private IEnumerator<Wait> ThrowHead()
    {
        // Setting patience to 100 keeps Chase from retriggering the throw while FreakOut runs.
        _patience = 100;
        Entity.StopMoving();
        yield return Wait.ForSeconds(0.2f);
        Entity.PlayAnimationOverload(["throw_head", "headless_run_s"], AnimationOverloadProperties.Loop | AnimationOverloadProperties.IgnoreProgress);
        yield return Wait.ForSeconds(1);
    }
}
