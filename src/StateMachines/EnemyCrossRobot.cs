/*
 * Runs a melee robot enemy as a coroutine state machine: it waits until it has landed and any
 * animation override has ended, idles until a target is found, chases it with periodic direct
 * pathfinding and attacks at close range. Stun, Death, Spawn and Freakout are reached through GoTo
 * or from outside this class. Freakout is a timed charge that ends in a self-destruct. The _target
 * id, set in Idle, is shared by every later state. The _chasing flag keeps the "aggro" and
 * "deaggro" animation events paired so each is sent once per engagement.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Ai;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Services;
using System.Numerics;

namespace Road.StateMachines;

[EventMessages("stun", "recover")]
public class EnemyCrossRobot : EnemyStateMachine
{
    /// <summary>
    /// Pause after each attack; with _randomizeAttackDelay set, Attack instead draws a random value
    /// using this as the bound.
    /// </summary>
    [Murder.Attributes.ShowInEditor][Bang.Serialize] private readonly float _attackDelay;
    [Bang.Serialize] private readonly bool _randomizeAttackDelay = false;

    /// <summary>
    /// True only while the Idle routine runs; every other state clears it on entry.
    /// </summary>
    [Murder.Attributes.HideInEditor]
    [Bang.Serialize] public bool _isIdle;
    
    /// <summary>
    /// Whether "aggro" has been sent without a matching "deaggro", so Chase and Freakout never send
    /// either event twice in a row.
    /// </summary>
    private bool _chasing = false;
    private bool _freakingOut = false;
    
    [SliderAttribute(0, 1)]
    [ShowInEditor]
    [Bang.Serialize] 
    private readonly float _stunChanceBaseReduction = 1;
    
    [SliderAttribute(0, 1)]
    [ShowInEditor]
    [Bang.Serialize]
    private readonly float _stunDurationReduction = 1;

    protected override bool PersistStateOnSave => false;
    
    [ShowInEditor][Bang.Serialize] private readonly AssetRef<PrefabAsset> _bullet;
    [ShowInEditor][Bang.Serialize] private readonly float _attackRange = 22;
    [ShowInEditor][Bang.Serialize] private readonly float _attackOffset = 12;
    [Bang.Serialize] private readonly bool _requiresVision = true;

    public EnemyCrossRobot() : base()
    {
        
        // The first state is BeforeStart, not Idle, so a robot that is still falling or playing an
        // override animation is not driven by the AI yet.
        State(BeforeStart);
    }

    /// <summary>
    /// Polls once per frame until both the vertical position and the animation override are gone,
    /// then hands off to Idle.
    /// </summary>
    private IEnumerator<Wait> BeforeStart()
    {
        while(Entity.HasVerticalPosition())
            yield return Wait.NextFrame;

        while (Entity.HasAnimationOverload())
            yield return Wait.NextFrame;


        yield return GoTo(Idle);
    }
    
    /// <summary>
    /// Searches once per frame: with _requiresVision it uses the faction-aware nearby search,
    /// otherwise it takes the unique player entity wherever it is. The first hit is stored in
    /// _target before switching to Chase.
    /// </summary>
    private IEnumerator<Wait> Idle()
    {
        _isIdle = true;
        var faction = Entity.GetFaction();
        while (true)
        {
            yield return Wait.NextFrame;
            int? target;
            if (_requiresVision)
            {
                target = SearchForTargetNearby(faction.Faction);
            }
            else
            {
                target = World.TryGetUniqueEntityPlayer()?.EntityId;
            }
            
            if (target.HasValue)
            {
                _target = target.Value;
                yield return GoTo(Chase);
            }
        }
    }

    private IEnumerator<Wait> Stun()
    {
        _isIdle = false;
        // The knockback pushes away from the target at magnitude 240. For example, a target
        // directly to the right gives (-240, 0). With no valid target there is no push.
        var target = AiServices.GetValidTarget(World, _target);
        var direction = target != null
            ? -(target.GetGlobalPosition() - Entity.GetGlobalPosition()).Normalized() * 240
            : Vector2.Zero;
        
        yield return Wait.ForRoutine(CombatServices.StunState(Entity, direction));
        yield return GoTo(Idle);

    }

    private IEnumerator<Wait> Death()
    {
        _isIdle = false;
        // The smoke child is detached and left to expire on its own after 4 seconds, so its
        // particles outlive the robot instead of vanishing with it.
        var particles = Entity.TryFetchChild("Smoke");
        if (particles is not null)
        {
            // It's the last frame
            Entity.RemoveChild("Smoke");
            particles.SetDisableParticleSystem();
            particles.SetDestroyAtTime(Game.Now + 4);
            particles.SetDoNotPersistEntityOnSave();
        }
        
        yield return Wait.NextFrame;
        Entity.Destroy(); // this thing must unparent
        yield return Wait.Stop;

    }

    private IEnumerator<Wait> Spawn()
    {
        _isIdle = false;
        // Plays "spawn" as an override and stays in this state until the animation reports
        // completion.
        Entity.SetAnimationOverload("spawn", false, true);
        yield return Wait.ForMessage<AnimationCompleteMessage>();

        yield return GoTo(Idle);
    }

    private IEnumerator<Wait> Freakout()
    {
        // Freakout claims the aggro state itself, so a later Chase will not repeat the alert or
        // the animation event.
        _freakingOut = true;
        if (!_chasing)
        {
            Entity.SendAnimationEventMessage("aggro");
            _chasing = true;
        }
        
        var smoke = Entity.TryFetchChild("Smoke");
        if(smoke is null)
        {
            GameLogger.Error("Smoke entity not found");
            yield break;
        }
        smoke.RemoveDisableParticleSystem();
        
        var healthEntity = Entity.TryFetchChild("Health");
        if(healthEntity is null)
        {
            GameLogger.Error("Health entity not found");
            yield break;
        }
        
        // Charge up
        Entity.SetFlashSprite(1);
        // Movement, pathfinding and the agent are all cleared before the knockback, so the
        // velocity set below is not overridden by AI steering.
        Entity.RemoveMoveTo();
        Entity.RemovePathfind();
        Entity.RemoveAnimationOverload();
        Entity.SetDisableAgent();
        
        Entity.SetAnimationOverload("run", true, false);
        healthEntity.SetShield();

        var target = AiServices.GetValidTarget(World, _target);
        
        if(target != null)
        {
            // The robot is thrown away from the target at speed 340 with friction 0.65. The shield
            // on the health child is held for the first 0.2 seconds of this recoil.
            var throwDirection = -(target.GetGlobalPosition() - Entity.GetGlobalPosition()).Normalized() * 340;
            Entity.SetVelocity(throwDirection);
            Entity.SetFriction(0.65f);
        }
        yield return Wait.ForSeconds(0.2f);
        
        // Done being confused for the most part
        healthEntity.RemoveShield();
        yield return Wait.ForSeconds(0.8f);
        
        // Start chasing
        Entity.RemoveDisableAgent();
        // From here the agent moves at 2.5 times its normal speed for the charge.
        Entity.SetAgentSpeedMultiplier(0, 2.5f);
        _isIdle = false;
        var targetPosition = Entity.GetGlobalPosition().ToPoint();
        // Nearby allies within 64 units are alerted to _target once, at the start of the charge.
        AiServices.Alert(World, targetPosition, 64, _target);
        
        // Chase the target
        var gas = 5f;
        do
        {
            yield return Wait.NextFrame;
            target = AiServices.GetValidTarget(World, _target);
            if (target is not null)
            {
                targetPosition = target.GetGlobalPosition().ToPoint();
                Vector2 myPosition = Entity.GetGlobalPosition().ToPoint();
                var distanceFromTarget = (myPosition - targetPosition).LengthSquared();
                
                Entity.SetPathfind(targetPosition, PathfindAlgorithmKind.Direct);

                // Squared distances are compared, so no square root is taken. With the default
                // range of 22 the threshold is 484; a target at offset (15, 15) gives 450 and ends
                // the charge.
                if (distanceFromTarget < (_attackRange * _attackRange))
                {
                    break;
                }
                Entity.SetPathfind(targetPosition, PathfindAlgorithmKind.Direct);
            }
            gas -= Game.DeltaTime;
        } while (!(gas < 0));
        
        //End state, begin explosion
        healthEntity.SetResistDamage(1);
        Entity.PlayAnimationOverload("explode", AnimationOverloadProperties.Persistent);
        Entity.SetDestroyOnAnimationComplete(DestroyOnAnimationCompleteFlags.Deactivate | DestroyOnAnimationCompleteFlags.RemoveSolid);
        Entity.StopMoving();
        Entity.SetFriction(0.2f);
        Entity.SetDisableAgent();
        Entity.RemoveDropShadow();
        Entity.RemoveHasCorpse();
        
        yield return Wait.ForMessage<AnimationCompleteMessage>(5f);
        
        yield return GoTo(Death);
    }

    private IEnumerator<Wait> Chase()
    {
        var targetPosition = Entity.GetGlobalPosition().ToPoint();
        // Alerting allies and sending "aggro" happen only on the first entry into an engagement,
        // not on each return from Attack.
        if (!_chasing)
        {
            AiServices.Alert(World, targetPosition, 64, _target);
            Entity.SendAnimationEventMessage("aggro");
            _chasing = true;
        }
        _isIdle = false;

        // The path is refreshed about every 0.1 seconds rather than every frame. Patience is
        // checked on that same cadence, so 50 failed checks last roughly five seconds.
        var updatePathtime = 0f;
        float maxPatience = 50f;
        var patience = maxPatience;
        while (true)
        {
            yield return Wait.NextFrame;
            var target = AiServices.GetValidTarget(World, _target);
            if (target is null)
            {
                if (_chasing)
                {
                    Entity.SendAnimationEventMessage("deaggro");
                    _chasing = false;
                }
                yield return GoTo(Idle);
            }
            if (target is not null)
            {
                targetPosition = target.GetGlobalPosition().ToPoint();

                Vector2 myPosition = Entity.GetGlobalPosition().ToPoint();
                var distanceSq = (myPosition - targetPosition).LengthSquared();
                if (updatePathtime <= 0)
                {
                    // Check if target is far gone
                    if (distanceSq > Math.Pow(SightDistance * 0.5f, 2) &&
                        !PhysicsServices.HasLineOfSight(World, myPosition, targetPosition))
                    {
                        if (--patience <= 0)
                        {
                            if (_chasing)
                            {
                                Entity.SendAnimationEventMessage("deaggro");
                                _chasing = false;
                            }

                            Entity.RemovePathfind();
                            Entity.RemoveMoveTo();
                            yield return GoTo(Idle);
                        }
                    }
                    else
                    {
                        patience = maxPatience;
                    }
                
                    Entity.SetPathfind(targetPosition, PathfindAlgorithmKind.Direct);
                    // Give it more leeway
                    updatePathtime = 0.1f;
                }
                else
                {
                    updatePathtime -= Game.DeltaTime;
                }
                    
                if (distanceSq < (_attackRange * _attackRange))
                {
                    yield return GoTo(Attack);
                }
                else if (distanceSq > Math.Pow(SightDistance * 2, 2))
                {
                    yield return GoTo(Idle);
                }
                
            }
        }
    }
    

    private IEnumerator<Wait> Attack()
    {
        _isIdle = false;
        Entity.RemoveMoveTo();
        Entity.RemovePathfind();
        
        // The attack animation and facing are skipped if the target is gone or inactive, but the
        // delay below still runs before returning to Chase.
        var targetEntity = World.TryGetEntity(_target);
        if (targetEntity != null && targetEntity.IsActive)
        {

            var center = Entity.GetGlobalPosition();
            var directionTo = (targetEntity.GetGlobalPosition() - center).Normalized();
            Entity.SetFacing(DirectionHelper.FromVector(directionTo));
            
            Entity.SetAnimationOverload("attack", false, false);
            yield return Wait.ForMessage<AnimationCompleteMessage>();
        }

        float attackDelay = _randomizeAttackDelay ? Game.Random.NextFloat(_attackDelay) : _attackDelay;
        // A zero or negative delay goes straight back to Chase without waiting.
        if (attackDelay > 0)
        {
            yield return Wait.ForSeconds(attackDelay);
        }
        
        yield return GoTo(Chase);
    }
}
