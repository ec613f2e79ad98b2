/*
 * Drives an enemy that waits to settle, looks for a target, runs at it and strikes when close.
 * BeforeStart hands over to Idle, which polls every half second and stores the found id in the
 * inherited _target before entering Chase. Chase repaths toward that target and goes to Attack
 * inside _attackRange, or back to Idle when the target is lost, too far or unseen for too long;
 * Attack returns to Chase. _chasing and _timeSinceLastAlert are fields, so the aggro/deaggro
 * pairing and the alert cooldown carry across repeated entries into Chase.
 */
using Bang;
using Bang.StateMachines;
using Bang.Entities;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Diagnostics;
using Murder.Core.Dialogs;
using Murder.Core.Physics;
using Murder.Messages;
using Murder.Services;
using Murder.Helpers;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using System.Numerics;
using Murder.Core.Graphics;
using Murder.Core.Ai;
using Road.Components;
using Road.Components.Ai;
using Road.Messages;
using Road.Services;

namespace Road.StateMachines;

[EventMessages("aggro", "deaggro", "stun", "recover")]
public class EnemySimpleChaserStateMachine : EnemyStateMachine
{
    protected override bool PersistStateOnSave => false;

    [Serialize, ShowInEditor, Slider(0, 1)] 
    private readonly float _stunChanceBaseReduction = 1;

    [Serialize, ShowInEditor, Slider(0, 1)] 
    private readonly float _stunDurationReduction = 1;
    
    [Serialize, ShowInEditor] 
    private readonly float _attackRange = 22;
    
    [Serialize, ShowInEditor] 
    private readonly float _attackOffset = 12;

    /// <summary>
    /// Seconds of recovery after an attack before chasing again; at the default of 0 Attack goes
    /// straight back to Chase.
    /// </summary>
    [Serialize, ShowInEditor] 
    private readonly float _attackDelay;
    
    [Serialize] 
    private readonly bool _randomizeAttackDelay;

    /// <summary>
    /// Set true by Idle; Chase, Attack, Stun, Spawn and Death clear it on entry.
    /// </summary>
    [Serialize, HideInEditor] 
    public bool _isIdle;

    /// <summary>
    /// When false, Idle skips the sight search and targets the world's unique player entity
    /// instead.
    /// </summary>
    [Serialize] 
    private readonly bool _requiresVision = true;

    [ShowInEditor]
    [Serialize]
    private readonly AssetRef<PrefabAsset> _bullet = default!;

    private bool _chasing;
    /// <summary>
    /// Holds the Game.Now of the last alert raised from Chase; starting at 0, the first alert fires
    /// only once Game.Now passes 3.
    /// </summary>
    private float _timeSinceLastAlert = 0;

    public EnemySimpleChaserStateMachine()
    {
        State(BeforeStart);
    }

    private IEnumerator<Wait> BeforeStart()
    {
        // Checks once per frame, so Idle starts only after the vertical position and then the
        // animation overload are both gone.
        while (Entity.HasVerticalPosition())
            yield return Wait.NextFrame;

        while (Entity.HasAnimationOverload())
            yield return Wait.NextFrame;

        yield return GoTo(Idle);
    }

    private IEnumerator<Wait> Idle()
    {
        _isIdle = true;
        RoadEntityServices.StopMoving(Entity);
        
        var faction = Entity.GetFaction().Faction;

        while (true)
        {
            yield return Wait.ForSeconds(0.5f);

            int? target = null;
            if(_requiresVision)
                target = SearchForTargetNearby(faction);
            else
            {
                // With no unique player this stays null and the loop keeps polling.
                target = World.TryGetUniqueEntityPlayer()?.EntityId;
            }
            
            if (target != null)
            {
                _target = target.Value;
                yield return GoTo(Chase);
            }
        }
    }

    private IEnumerator<Wait> Stun()
    {
        _isIdle = false;
        
        var targetEntity = AiServices.GetValidTarget(World, _target);
        // Points from the target toward this entity, scaled to length 240, and is handed to the
        // stun routine; with no valid target it is zero.
        Vector2 direction = targetEntity is not null ? 
            -(targetEntity!.GetGlobalPosition() - Entity.GetGlobalPosition()).Normalized() * 240f: 
            Vector2.Zero;
        
        yield return Wait.ForRoutine(CombatServices.StunState(Entity, direction));
        yield return GoTo(Idle);
    }

    private IEnumerator<Wait> Death()
    {
        _isIdle = false;
        Entity.Destroy();
        yield return Wait.Stop;
    }

    private IEnumerator<Wait> Spawn()
    {
        _isIdle = false;
        Entity.SetAnimationOverload("spawn", ignoreFacing: false, loop:true);
        yield return Wait.ForMessage<AnimationCompleteMessage>();
        yield return GoTo(Idle);
    }

    private IEnumerator<Wait> Chase()
    {
        // Aggro is sent only when not already chasing, so coming back from Attack does not resend
        // it.
        if (!_chasing)
        {
            Entity.SendAnimationEventMessage("aggro");
            _chasing = true;
        }
        _isIdle = false;

        // Starts as the chaser's own position, so the alert below is centred on the chaser; inside
        // the loop it becomes the target's position.
        var targetPosition = Entity.GetGlobalPosition().ToPoint();
        if(Game.Now > _timeSinceLastAlert + 3)
        {
            AiServices.Alert(World, targetPosition, 64, _target);
            _timeSinceLastAlert = Game.Now;
        }

        // updatePathtime limits repath checks to about one per 0.1 s; patience counts unseen
        // checks, so 50 of them is roughly 5 s.
        float updatePathtime = 0;
        float maxPatience = 50;
        float patience = maxPatience;

        while (true)
        {
            yield return Wait.NextFrame;

            var target = AiServices.GetValidTarget(World, _target);
            if (target is not null)
            {
                targetPosition = target.GetGlobalPosition().ToPoint();
                var pos = Entity.GetGlobalPosition().ToPoint();
                var myPosition = (Vector2)pos;
                float distanceSq = (myPosition - targetPosition).LengthSquared();
                if (updatePathtime <= 0)
                {
                    // You can't see your prey anymore.
                    if (distanceSq > Math.Pow(SightDistance * 0.5f, 2) &&
                        !PhysicsServices.HasLineOfSight(World, myPosition, targetPosition))
                    {
                        // Unseen means beyond half of SightDistance (48 units, distanceSq > 2304)
                        // and without line of sight; a visible or close target resets patience to
                        // 50.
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

                    Entity.SetPathfind(targetPosition, PathfindAlgorithmKind.Astar);
                    updatePathtime = 0.1f;
                }
                else
                {
                    updatePathtime -= Game.DeltaTime;
                }

                // With _attackRange 22 the attack starts below distanceSq 484; beyond twice
                // SightDistance (192 units, 36864 squared) the chase is dropped.
                if (distanceSq < (_attackRange * _attackRange))
                {
                    yield return GoTo(Attack);
                }
                else if (distanceSq > Math.Pow(SightDistance * 2, 2))
                {
                    yield return GoTo(Idle);
                    // Give up chasing if too far
                }
            }
            else
            {
                // An invalid target ends the chase at once: deaggro if aggroed, movement
                // components removed, back to Idle.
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
    }

    private IEnumerator<Wait> Attack()
    {
        _isIdle = false;
        Entity.RemoveMoveTo();
        Entity.RemovePathfind();
        
        // Looked up directly and required to be active; if it is missing or inactive the animation
        // is skipped but the recovery delay still runs.
        var target = World.TryGetEntity(_target);

        // Animation check!
        if (target is not null && target.IsActive)
        {
            Vector2 myPosition = Entity.GetGlobalPosition();
            Vector2 delta = (target.GetGlobalPosition() - myPosition).Normalized();
            Entity.SetFacing(DirectionHelper.FromVector(delta)); // Do not walk anymore! Attack!

            Entity.SetAnimationOverload("attack", ignoreFacing: false, loop: false);
            yield return Wait.ForMessage<AnimationCompleteMessage>(); // Wait for it to end!
        }

        // For example, _attackDelay 1.5 waits a fixed 1.5 s, or a random float bounded by 1.5 when
        // randomizing.
        float delay = _randomizeAttackDelay ? 
            Game.Random.NextFloat(_attackDelay) : 
            _attackDelay; 


        // Wait for attack recovery!
        if(delay > 0)
        {
            yield return Wait.ForSeconds(delay);
        }
        // Return to chase
        yield return GoTo(Chase);
    }
}
