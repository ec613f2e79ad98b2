/*
 * A state machine for a charging enemy. It starts asleep, facing a random direction, and waits in
 * Idle until the player is within range with line of sight or until it has been attacked. It then
 * wakes and repeats Attack: it pathfinds toward the player in two half steps, and unless it is
 * already close, it jumps, waits a wind-up delay and charges in a straight line carrying a child
 * damage entity. A StunMessage can move any state into Stun, which removes a leftover damage
 * entity through _damage and then returns to Attack. When no active player exists, PlayerDead
 * polls once a second and then returns to Idle.
 */
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Ai;
using Murder.Core.Graphics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Components;
using Road.Messages;
using Road.Services;
using System;
using System.Collections.Generic;
using System.Numerics;
using Bang;

namespace Road.StateMachines.Enemies;

[EventMessages("precharge", "charge", "stun", "recover")]
public class EnemyCharger : StateMachine
{
    /// <summary>
    /// Range in world units. Idle squares it once so that later checks can compare squared lengths;
    /// 140 becomes 19600.
    /// </summary>
    public readonly int DistanceInRange = 140;

    [GameAssetId(typeof(PrefabAsset))]
    public readonly Guid DamagePrefab = Guid.Empty;

    protected override bool PersistStateOnSave => false;

    /// <summary>
    /// Set when a charge creates its damage entity, so that Stun can destroy it if the charge is
    /// interrupted. Stun then resets it to null.
    /// </summary>
    private Entity? _damage;
    
    public EnemyCharger()
    {
        State(Start);
    }

    IEnumerator<Wait> Start()
    {
        Entity.SetFacing(Murder.Helpers.DirectionHelper.Random());
        Entity.PlayAnimationOverload("sleep", AnimationOverloadProperties.Loop | AnimationOverloadProperties.Freeze);
        yield return GoTo(Idle);
    }

    IEnumerator<Wait> Idle()
    {
        // Sight is measured from the position captured on entering Idle, and the loop never
        // updates it.
        Vector2 startPosition = Entity.GetPosition().ToVector2();
        float distanceSq = MathF.Pow(DistanceInRange, 2);
        
        Entity? anyPlayer = null;

        while (true)
        {
            anyPlayer = World.TryGetUniqueEntityPlayer();
            // A missing or inactive player sends the enemy to PlayerDead, and yield break stops
            // this routine once that transition is queued.
            if (anyPlayer is null || !anyPlayer.IsActive)
            {
                yield return GoTo(PlayerDead);
                yield break;
            }

            Vector2 targetPosition = anyPlayer.GetPosition().ToVector2();
            // The attacked-by mark is set only while in Idle (see OnMessage), and it wakes the
            // enemy even when the player is out of range or out of sight.
            if (Entity.HasAttackedBy() || HasLineOfSight(startPosition, targetPosition, distanceSq))
            {
                // The wake animation plays only while an animation overload, such as the sleep
                // loop, is still active. Otherwise the enemy goes straight to Attack.
                if (Entity.HasAnimationOverload())
                {
                    Entity.PlayAnimationOverload("wake", AnimationOverloadProperties.Freeze, 0, null);
                    yield return Wait.NextFrame;
                    yield return Wait.ForMessage<AnimationEventMessage>();

                    // Applied when the wake animation raises its event, before the wait for the
                    // animation to complete.
                    Entity.SetVerticalPosition(0, 100);

                    yield return Wait.ForMessage<AnimationCompleteMessage>();
                }

                yield return GoTo(Attack);
            }
            else
            {
                // Still out of reach, so the sleep loop plays again and one full animation cycle
                // passes before the next check, rather than checking every frame.
                Entity.PlayAnimationOverload("sleep", AnimationOverloadProperties.Loop | AnimationOverloadProperties.Freeze);
                yield return Wait.NextFrame;
                yield return Wait.ForMessage<AnimationCompleteMessage>();
            }
        }

    }

    IEnumerator<Wait> Attack()
    {
        const float moveToFirstDuration = 0.8f;
        const int jumpHeight = 100;
        const float chargeDuration = 2.3f;
        const float speedBoost = 3;

        Entity? player = World.TryGetUniqueEntityPlayer();
        if (player is null || !player.IsActive)
        {
            Entity.StopMoving();
            yield return GoTo(PlayerDead);
            yield break;
        }

        // The agent's Speed sets the charge velocity further down.
        var agent = Entity.GetAgent();

        Vector2 targetPosition = player.GetGlobalPosition();

        Entity.SetPathfind(targetPosition, PathfindAlgorithmKind.HAAstar);
        
        // Half of 0.8 s is spent pathfinding, the target is refreshed, and the next 0.4 s is spent
        // pathfinding again, so the approach follows a player who is moving.
        yield return Wait.ForSeconds(moveToFirstDuration / 2);

        UpdateTargetPosition(player, ref targetPosition);

        // Move to target
        Entity.SetPathfind(targetPosition, PathfindAlgorithmKind.HAAstar);

        yield return Wait.ForSeconds(moveToFirstDuration / 2);

        Vector2 start = Entity.GetGlobalPosition();

        // If the player went inactive, UpdateTargetPosition leaves the previous target unchanged.
        UpdateTargetPosition(player, ref targetPosition);
        
        Vector2 delta = targetPosition - start;

        // A squared distance under 25 (5 units) skips the charge. Both branches end by repeating
        // Attack.
        if (delta.LengthSquared() < MathF.Pow(5, 2))
        {
            // We are too close so we can't start the charge
            Entity.StopMoving();
        }
        else
        {
            Entity.StopMoving();

            Entity.SendAnimationEventMessage("precharge");

            // The jump lift is cast before the wind-up delay.
            Entity.SetVerticalPosition(0, -jumpHeight);
            // The wind-up lerps between 100 and 1000 ms using a noise value sampled at the
            // charge's start position, so the delay depends on where the charge begins.
            int time = Calculator.LerpInt(100, 1000, NoiseHelper.Value2D(start.X, start.Y, 1));

            yield return Wait.ForMs(time);

            // Start charge
            Entity.SendAnimationEventMessage("charge");

            // The charge is timed against Game.Now and runs for chargeDuration (2.3 s).
            float startCharge = Game.Now;

            Entity.PlayAnimationOverload("walk", AnimationOverloadProperties.Loop);

            // Char MUST still run
            delta = delta.Normalized();

            Entity.StopMoving();
            Entity.SetFacing(Murder.Helpers.DirectionHelper.FromVector(delta));

            // Create the damage!
            Entity damage = AssetServices.Create(World, DamagePrefab);
            _damage = damage;
            // Placed at zero and reparented to the enemy so the hitbox travels with the charge.
            damage.SetPosition(Vector2.Zero);
            damage.Reparent(Entity);
            damage.SetFacing(Entity.GetFacing());
            Entity? particles = Entity.TryFetchChild("run-particles");
            particles?.RemoveDisableParticleSystem();

            while (Game.Now < startCharge + chargeDuration)
            {
                // Fraction of the charge that has elapsed. In the first half there is no friction,
                // and speed falls linearly from 3× to 1.5× the agent speed; at 0.25 it is 2.25×.
                // In the second half, friction 0.2 slows the enemy and the walk overload is
                // removed.
                float percentage = (Game.Now - startCharge) / chargeDuration;
                if (percentage < 0.5f)
                {
                    Entity.RemoveFriction();
                    Vector2 velocity = delta * agent.Speed * speedBoost * (1 - percentage);

                    Entity.SetVelocity(velocity);
                }
                else
                {
                    Entity.SetFriction(0.2f);
                    Entity.RemoveAnimationOverload();

                    // Destroys the damage entity on a second-half frame while the fraction is
                    // still below 0.75.
                    if (percentage < 0.75f && !damage.IsDestroyed)
                    {
                        damage.Destroy();
                    }
                }

                yield return Wait.NextFrame;
            }

            // Run particles are turned off again once the charge ends.
            particles?.SetDisableParticleSystem();

            // We won
            yield return Wait.ForMs(100);
        }

        // Repeat Attack Loop
        yield return GoTo(Attack);
    }

    IEnumerator<Wait> Stun()
    {
        var player = World.TryGetUniqueEntityPlayer();
        // Knockback points away from the player at 220 units. It is zero when there is no active
        // player.
        Vector2 initialVelocity = player is not null && player.IsActive ? (Entity.GetGlobalPosition() - player.GetGlobalPosition()).Normalized() * 220f : Vector2.Zero;

        var runParticles = Entity.TryFetchChild("run-particles");
        runParticles?.SetDisableParticleSystem();

        // Removes a hitbox left behind by an interrupted charge.
        if (_damage is not null && !_damage.IsDestroyed)
        {
            _damage.Destroy();
        }
        _damage = null;

        Entity.StopMoving();
        yield return Wait.ForRoutine(CombatServices.StunState(Entity, initialVelocity));

        // After any stun, including one taken while in Idle, the enemy resumes Attack.
        yield return GoTo(Attack);
    }

    /// <summary>
    /// The cheap distance check runs first, and only targets in range reach the physics query.
    /// </summary>
    bool HasLineOfSight(Vector2 from, Vector2 to, float distanceSq)
    {
        if ((to - from).LengthSquared() >= distanceSq)
        {
            return false;
        }

        return PhysicsServices.HasLineOfSight(World, from, to, 4177);
    }

    /// <summary>
    /// If the target is inactive, position keeps its last value.
    /// </summary>
    private void UpdateTargetPosition(Entity target, ref Vector2 position)
    {
        if (!target.IsActive)
        {
            return;
        }

        position = target.GetGlobalPosition();
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);
        if (message is StunMessage stun)
        {
            // A chance of exactly 0 is treated as immunity.
            if (stun.Chance == 0)
            {
                // We are invincible. Do not stun for any reason.
                return;
            }

            // Both values are raised before the attempt. A chance of 0.5 becomes 0.65, and a
            // duration of 1 becomes 1.4.
            if (AiServices.TryToStun(Entity, stun, stun.Chance + 0.15f, stun.Duration + 0.4f))
            {
                Transition(Stun);
            }
        }
        else if (message is AttackedByMessage attackedBy)
        {
            // Recorded only while in Idle, because that is the only state that reads it through
            // HasAttackedBy.
            if (Name == nameof(Idle))
            {
                Entity.SetAttackedBy(Game.Now, attackedBy.Attacker);
            }
        }
    }

    IEnumerator<Wait> PlayerDead()
    {
        Entity? anyPlayer = null;
        // Waits at least one second, then keeps polling until some player entity exists. IsActive
        // is not checked here, so Idle may immediately send the enemy back.
        do
        {
            yield return Wait.ForSeconds(1f);
            anyPlayer = World.TryGetUniqueEntityPlayer();
        } while (anyPlayer is null);

        yield return GoTo(Idle);
    }
}
