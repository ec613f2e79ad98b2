/*
 * Runs an eye enemy as a coroutine state machine with states Idle, Chase, Attack, Stun and Death.
 * A private EyeState field mirrors the running routine so OnMessage can decide which messages
 * apply. In an attack it charges, enables its "particles" and "damage-area" children, and creeps
 * slowly toward the target for two seconds before recovering. Stuns are accepted only during that
 * attack. Fatal damage starts a timed explosion that activates a "Damage" child and detaches the
 * particles.
 */
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Core;
using Murder.Core.Ai;
using Murder.Core.Graphics;
using Murder.Core.Physics;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Messages;
using Road.Services;
using Road.Systems;
using System.Numerics;

namespace Road.StateMachines;

[EventMessages("stun", "recover")]
public class EnemyEyeNeverwayStateMachine : EnemyStateMachine
{
    private enum EyeState
    {
        Idle,
        Chase,
        Attack,
        Stun,
        Dead
    }

    /// <summary>
    /// Set at the top of each routine; OnMessage reads it to accept stuns only in Attack.
    /// </summary>
    EyeState _state = EyeState.Idle;

    protected override bool PersistStateOnSave => false;

    /// <summary>
    /// Replaces the base sight mask for this enemy's vision checks.
    /// </summary>
    public override int SightMask => 64;

    public EnemyEyeNeverwayStateMachine() : base()
    {
        State(Idle);
    }

    /// <summary>
    /// Looks for a target every frame using the entity's faction and stores the first one found in
    /// _target before chasing.
    /// </summary>
    private IEnumerator<Wait> Idle()
    {
        _state = EyeState.Idle;
        var faction = Entity.GetFaction();
        while (true)
        {
            yield return Wait.NextFrame;
            var target = SearchForTargetNearby(faction.Faction);
            if (target.HasValue)
            {
                _target = target.Value;
                yield return GoTo(Chase);
            }
        }
    }

    private IEnumerator<Wait> Chase()
    {
        _state = EyeState.Chase;

        var updatePathtime = 0f;
        const float attackRange = 40;
        // Unlike a reset-on-sight scheme, patience here only counts down across the whole Chase
        // run. Ten checks at the roughly 0.1 second repath interval give up after about one second
        // of lost contact.
        float maxPatience = 10;
        var patience = maxPatience;
        while (true)
        {
            yield return Wait.NextFrame;
            var target = AiServices.GetValidTarget(World, _target);

            if (target == null)
            {
                yield return GoTo(Idle);
                yield break;
            }

            var targetPosition = target.GetGlobalPosition().ToPoint();
            Vector2 myPosition = Entity.GetGlobalPosition().ToPoint();

            if (updatePathtime <= 0)
            {
                // Check if target is far gone
                if (!myPosition.DistanceCheck(targetPosition, SightDistance * 0.5f) ||
                    !PhysicsServices.HasLineOfSight(World, myPosition, targetPosition))
                {
                    if (--patience <= 0)
                    {
                        Entity.StopMoving();
                        yield return GoTo(Idle);
                    }
                }

                Entity.SetPathfind(targetPosition, PathfindAlgorithmKind.Direct);
                // Give it more leeway
                updatePathtime = 0.1f;
            }
            else
            {
                updatePathtime -= Game.DeltaTime;
            }

            // Entering range 40 starts an attack, while leaving SightDistance entirely drops the
            // target straight away.
            if (myPosition.DistanceCheck(targetPosition, attackRange))
            {
                yield return GoTo(Attack);
            }
            else if (!myPosition.DistanceCheck(targetPosition, SightDistance))
            {
                yield return GoTo(Idle);
            }
        }
    }

    private IEnumerator<Wait> Attack()
    {
        _state = EyeState.Attack;
        Entity.StopMoving();

        var target = AiServices.GetValidTarget(World, _target);
        if (target is null)
        {
            yield return GoTo(Idle);
            yield break;
        }

        var center = Entity.GetGlobalPosition();
        var directionTo = (target.GetGlobalPosition() - center).Normalized();
        Entity.SetFacing(DirectionHelper.FromVector(directionTo));

        // The charge animation loops, so the wait below is bounded by its 1 second timeout. The
        // extra frame before it lets the override take effect first.
        Entity.PlayAnimationOverload("charge", AnimationOverloadProperties.Loop |
            AnimationOverloadProperties.Persistent, 0);

        yield return Wait.NextFrame;
        yield return Wait.ForMessage<AnimationCompleteMessage>(1f);

        Entity.PlayAnimationOverload("attack_loop", AnimationOverloadProperties.Loop |
            AnimationOverloadProperties.Persistent, 0);

        var particles = Entity.TryFetchChild("particles");
        if (particles is not null)
        {
            particles.RemoveDisableParticleSystem();
        }

        var damageArea = Entity.TryFetchChild("damage-area");
        if (damageArea is not null)
        {
            damageArea.Activate();
        }

        // For 2 seconds of frame time the eye re-targets each frame and moves toward the target at
        // speed 8, capped at 12. If the target becomes invalid it returns to Idle at once.
        var attackDuration = 2f;
        for (; attackDuration > 0; attackDuration -= Game.DeltaTime)
        {
            yield return Wait.NextFrame;
            target = AiServices.GetValidTarget(World, _target);
            if (target is null)
            {
                yield return GoTo(Idle);
                yield break;
            }

            const float slowSpeed = 8;
            Entity.SetMoveTo(target.GetGlobalPosition(), slowSpeed, slowSpeed + 4);
        }

        // Both children are fetched again after the loop rather than reusing the earlier
        // references.
        particles = Entity.TryFetchChild("particles");
        if (particles is not null)
        {
            particles.SetDisableParticleSystem();
        }

        damageArea = Entity.TryFetchChild("damage-area");
        if (damageArea is not null)
        {
            damageArea.Deactivate();
        }

        // Recovery is bounded by a 1 second timeout. The override is then removed so Chase starts
        // with the normal animation.
        Entity.PlayAnimationOverload("recover", AnimationOverloadProperties.MarkDoneOnFinishLoop |
             AnimationOverloadProperties.Persistent);

        yield return Wait.NextFrame;
        yield return Wait.ForMessage<AnimationCompleteMessage>(1f);
        Entity.RemoveAnimationOverload();
        yield return GoTo(Chase);
    }

    private IEnumerator<Wait> Stun()
    {
        _state = EyeState.Stun;

        // A stun can only interrupt Attack, so the attack's particles and damage area are shut off
        // here before the knockback.
        var particles = Entity.TryFetchChild("particles");
        if (particles is not null)
        {
            particles.SetDisableParticleSystem();
        }

        var damageArea = Entity.TryFetchChild("damage-area");
        if (damageArea is not null)
        {
            damageArea.Deactivate();
        }

        var target = AiServices.GetValidTarget(World, _target);
        // The knockback pushes away from the target at magnitude 240, or not at all if there is no
        // valid target.
        var direction = target != null
            ? -(target.GetGlobalPosition() - Entity.GetGlobalPosition()).Normalized() * 240
            : Vector2.Zero;

        yield return Wait.ForRoutine(CombatServices.StunState(Entity, direction));
        yield return GoTo(Idle);
    }

    private IEnumerator<Wait> Death()
    {
        _state = EyeState.Dead;

        var damageArea = Entity.TryFetchChild("damage-area");
        if (damageArea is not null)
        {
            damageArea.Destroy();
        }

        // The particles are unparented so they keep emitting after the eye is destroyed. They are
        // disabled after the blast and removed 3 seconds after the entity.
        var particles = Entity.TryFetchChild("particles")!;
        particles?.RemoveDisableParticleSystem();
        particles?.Unparent();

        // Get rid of all animations
        Entity.StopMoving();
        Entity.RemoveAnimationOverload();
        var agentSprite = Entity.TryGetAgentSprite();
        // When the visuals come from an agent sprite, it is swapped for a plain sprite showing
        // "explode" from the same animation. Otherwise a looping override plays the explosion.
        if (agentSprite is not null)
        {
            // This is a special case where the agent sprite is removed and replaced with a sprite component
            var aSprite = agentSprite.Value;
            Entity.RemoveAgentSprite();
            Entity.SetSprite(new Portrait(aSprite.AnimationGuid, "explode"));
        }
        else
            Entity.PlayAnimationOverload("explode", AnimationOverloadProperties.Loop | AnimationOverloadProperties.Persistent);

        Entity.SetDestroyOnAnimationComplete(DestroyOnAnimationCompleteFlags.None);

        // After 0.84 seconds the "Damage" child is switched on; the entity is destroyed 2 seconds
        // after that.
        yield return Wait.ForSeconds(0.84f);

        Entity.RemoveDropShadow();
        var damage = Entity.TryFetchChild("Damage");
        if(damage is not null)
        {
            // Should damage player entities
            damage.Activate();
        }

        particles?.SetDisableParticleSystem();

        yield return Wait.ForSeconds(2);
        Entity.Destroy();
        particles?.SetDestroyAtTime(Game.Now + 3);
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        switch (message)
        {
            case StunMessage stun:
                {
                    // Stuns are ignored when already dead, when the chance is zero, or when not
                    // attacking.
                    if (_dead || stun.Chance == 0 || _state != EyeState.Attack)
                    {
                        return;
                    }
                    var strength = 1f;

                    // Success!
                    var minDuration = stun.Duration + 0.3f * strength;
                    if (AiServices.TryToStun(Entity, stun, stun.Chance + 0.55f * strength, minDuration))
                    {
                        Transition(Stun);
                    }

                    return;
                }
            case FatalDamageMessage death:
                {
                    // The _dead guard stops repeated fatal damage from restarting Death.
                    if (_dead)
                    {
                        return;
                    }
                    _dead = true;
                    Transition(Death);
                    return;
                }
            // Animation events are swallowed after the base class has handled them.
            case AnimationEventMessage _:
                {
                    return;
                }
            case StopMessage _:
                {
                    // A stop message halts movement and forces the eye back to Idle from any
                    // state.
                    Entity.StopMoving();
                    Transition(Idle);
                    return;
                }
        }
        return;
    }
}
