/*
 * Drives a melee enemy as a coroutine state machine: Idle looks for a target every frame, Chase
 * pathfinds toward it, Attack performs a timed lunge, GetDistance backs off, and Stun handles
 * hits. Whether the target is illuminated picks the branch: a lit target makes the enemy keep its
 * distance or flee, while an unlit one is chased and attacked. The fields _chasing and
 * _attackCooldown carry over between states. _chasing pairs each "aggro" animation event with a
 * later "deaggro", and the cooldown is set after a lunge on a lit target and counted down in
 * Attack and GetDistance. Speed multiplier slot 2 is set only while chasing and is cleared on
 * entering Idle and GetDistance.
 */
using System;
using System.Collections.Generic;
using Bang.StateMachines;
using Murder.Assets;
using Murder;
using Murder.Core.Geometry;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities.Attributes;
using Murder.Utilities;
using Road.Components;
using Bang.Entities;
using Bang.Components;
using Road.Messages;
using Microsoft.Xna.Framework.Graphics;
using Murder.Diagnostics;
using Murder.Core.Physics;
using Murder.Core;
using Murder.Core.Ai;
using Road.Core;
using Road.Services;
using System.Numerics;

namespace Road.StateMachines;

[EventMessages("aggro", "deaggro", "stun", "recover")]
public class DarkStalkerEnemy : EnemyStateMachine
{
    /// <summary>
    /// Distance below which Chase and GetDistance switch to Attack; it is compared squared, as
    /// 1764.
    /// </summary>
    private readonly float _attackRange = 42;
    /// <summary>
    /// Seconds left before another lunge may start; it can go negative, which still counts as
    /// ready.
    /// </summary>
    private float _attackCooldown;
    /// <summary>
    /// True between sending "aggro" and "deaggro", so each event is sent once per engagement even
    /// as the states loop.
    /// </summary>
    private bool _chasing;

    public DarkStalkerEnemy()
    {
        // Idle is the entry state.
        State(Idle);
    }

    private IEnumerator<Wait> Idle()
    {
        var faction = Entity.GetFaction().Faction;
        // Clears the speed boost that Chase sets under slot 2, so a stalker coming back from a
        // chase moves at normal speed.
        Entity.RemoveSpeedMultiplier(2);

        while (true)
        {
            // Search for a target to chase.
            yield return Wait.NextFrame;

            // The target found here is stored in _target, and every other state re-resolves it
            // through GetValidTarget.
            if (SearchForTargetNearby(faction) is int target)
            {
                _target = target;

                var targetEntity = AiServices.GetValidTarget(World, _target);
                if (targetEntity is not null)
                {
                    // A lit target is not approached; the stalker goes to keep its distance
                    // instead.
                    if (targetEntity.HasIlluminated())
                    {
                        yield return GoTo(GetDistance);
                    }

                    else
                    {
                        if (!_chasing)
                        {
                            Entity.SendAnimationEventMessage("aggro");
                            _chasing = true;
                        }

                        yield return GoTo(Chase);
                    }
                }
            }
        }
    }
    protected override void OnMessage(IMessage message)
    {
        if (message is StunMessage stg)
        {
            // Dead enemies and zero-chance stuns are ignored; otherwise the chance is raised by
            // 0.15 and the duration by 0.4 seconds.
            if (_dead || stg.Chance == 0)
                return;

            // Also need to check if we're actually going to be stunned, because you could've stunned us while being immovable.
            if (AiServices.TryToStun(Entity, stg, stg.Chance + 0.15f, stg.Duration + 0.4f))
                Transition(Stun);
        }

    }
    private IEnumerator<Wait> Stun()
    {
        // A stun can cut an attack short, so the lunge's hitbox is turned off here; the stun
        // itself frees the agent when it ends.
        Entity.TryFetchChild("Damage")?.Deactivate();
        Vector2 knockback;
        var targetEntity = AiServices.GetValidTarget(World, _target);
        if (targetEntity is not null)
        {
            // The knockback has length 32 and points from this entity toward the target; with no
            // valid target it is zero.
            knockback = (targetEntity.GetGlobalPosition() - Entity.GetGlobalPosition()).Normalized() * 32f;
        }
        else
            knockback = Vector2.Zero;

        // This state stays here until the shared stun routine finishes, then returns to Idle to
        // reacquire a target.
        yield return Wait.ForRoutine(CombatServices.StunState(Entity, knockback));

        yield return GoTo(Idle);
    }

    private IEnumerator<Wait> Chase()
    {
        while (true)
        {
            var target = AiServices.GetValidTarget(World, _target);
            if (target is not null)
            {
                var sPos = Entity.GetGlobalPosition();
                var ePos = target.GetGlobalPosition();

                // Squared distances avoid a square root: 42 squared is 1764, so a target at offset
                // (30, 30), which gives 1800, is just outside range.
                float distSq = MathF.Pow(_attackRange, 2);
                var dist = ePos - sPos;

                // The range check comes first, so a target within 42 units is attacked even if it
                // is illuminated.
                if (dist.LengthSquared() < distSq)
                {
                    yield return GoTo(Attack);
                }

                if (target.HasIlluminated())
                {
                    yield return GoTo(GetDistance);
                }
                else
                {
                    // The path is requested again every frame toward the target's current
                    // position.
                    Entity.SetPathfind(target.GetGlobalPosition(), PathfindAlgorithmKind.Astar);

                    // apply panic speed if entity is illuminated
                    if (Entity.HasIlluminated())
                    {
                        // Slot 2 identifies this multiplier so that Idle, GetDistance and the else
                        // branch can remove it; 1.8 applies while the stalker itself is
                        // illuminated.
                        Entity.SetAgentSpeedMultiplier(2, 1.8f);
                    }
                    else
                    {
                        Entity.RemoveSpeedMultiplier(2);
                    }
                }
            }
            else
            {
                // The target is no longer valid, so the aggro is closed with a deaggro event
                // before idling.
                if (_chasing)
                {
                    Entity.SendAnimationEventMessage("deaggro");
                    _chasing = false;
                }
                yield return GoTo(Idle);
            }

            yield return Wait.NextFrame;
        }
    }

    private IEnumerator<Wait> Attack()
    {
        // While on cooldown the lunge is skipped: one frame's delta time is subtracted, a frame
        // passes, and the stalker backs off instead.
        if (_attackCooldown > 0)
        {
            _attackCooldown -= Game.DeltaTime;
            yield return Wait.NextFrame;
            yield return GoTo(GetDistance);
        }

        Entity.RemoveMoveTo();

        // Attack doesn't check for world freeze, keep that in mind.
        var target = AiServices.GetValidTarget(World, _target);
        if (target is not null)
        {
            var sPos = Entity.GetGlobalPosition();
            var ePos = target.GetGlobalPosition();

            var targetDelta = (ePos - sPos).Normalized();
            Direction dir = DirectionHelper.FromVector(targetDelta);

            Entity.SetFacing(dir);
            Entity.SetAnimationOverload("attack", false);
            // Agent steering stays disabled through wind-up, lunge and recovery, 0.7 seconds in
            // all, and comes back only at the end of this branch.
            Entity.SetDisableAgent();

            // Wind-up delay before the lunge.
            yield return Wait.ForSeconds(0.2f);

            // Launches at 220 units per second toward the target with low friction, while the
            // Damage child hitbox is active for 0.1 seconds.
            Entity.SetVelocity(targetDelta * 220);
            Entity.SetFriction(0.1f);
            Entity.TryFetchChild("Damage")?.Activate();

            yield return Wait.ForSeconds(0.1f);
            Entity.TryFetchChild("Damage")?.Deactivate();

            // Recovery time after the hitbox closes.
            yield return Wait.ForSeconds(0.4f);

            Entity.RemoveDisableAgent();
            // The cooldown is set only after a lunge on a lit target; against an unlit one the
            // stalker can lunge again as soon as Chase finds it in range.
            if (target.HasIlluminated())
            {
                _attackCooldown = 1f;
            }
        }

        yield return GoTo(Idle);
    }

    private IEnumerator<Wait> GetDistance()
    {
        // Backing off lasts a random 1.8 to 3.8 seconds before returning to Idle.
        float maxWait = Game.Random.NextFloat(1.8f, 3.8f);
        float minDistance = Game.Random.NextFloat(0.8f, 2f);

        Entity.RemoveSpeedMultiplier(2);
        
        while (maxWait > 0.0f)
        {
            var target = AiServices.GetValidTarget(World, _target);
            if (target is not null)
            {
                bool targetIsIlluminated = target.HasIlluminated();

                // The leash radius is 96 units when the target is lit and 48 when not, squared to
                // 9216 and 2304; beyond it the stalker gives up and deaggros.
                float distSq = MathF.Pow((targetIsIlluminated ? 2 : 1) * 48, 2);
                var sPos = Entity.GetGlobalPosition();
                var ePos = target.GetGlobalPosition();

                var delta = ePos - sPos;

                var magnitude = delta.LengthSquared();
                var attackSq = _attackRange * _attackRange;
                if (magnitude > distSq)
                {
                    if (_chasing)
                    {
                        Entity.SendAnimationEventMessage("deaggro");
                        _chasing = false;
                    }
                    yield return GoTo(Idle);
                }
                else if (magnitude < attackSq)
                {
                    // A target within 42 units is attacked even while lit, subject to the cooldown
                    // check in Attack.
                    yield return GoTo(Attack);
                }

                if (targetIsIlluminated)
                {
                    // try to flee
                    Entity.RemovePathfind();
                    Entity.RemoveMoveTo();
                    // The impulse points straight away from the target, so each frame pushes the
                    // stalker out of the lit target's reach.
                    Entity.SetAgentImpulse(-delta.Normalized());
                }
                else
                {
                    // An unlit target needs no avoiding, so one frame later Idle decides again
                    // whether to chase.
                    yield return Wait.NextFrame;
                    yield return GoTo(Idle);
                }
            }

            // Both timers count down once per frame, so time spent backing off also shortens the
            // attack cooldown.
            _attackCooldown -= Game.DeltaTime;
            maxWait -= Game.DeltaTime;

            yield return Wait.NextFrame;
        }
        yield return GoTo(Idle);
    }

    public int? SearchForTargetNearbyWithoutComponent<T>(Factions faction) where T : IComponent
    {
        // Finds the nearest entity within SightDistance that the filter accepts as an enemy of the
        // faction lacking component T, and returns its id, or null when none qualifies.
        var target = AiServices.TryFindNearest(Entity.GetGlobalPosition(), SightDistance, AiServices.FilterEnemiesWithoutComponent<T>(World, faction));
        if (target is not null)
        {
            return target.EntityId;
        }

        return null;
    }
}
