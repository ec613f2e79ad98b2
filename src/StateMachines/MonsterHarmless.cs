/*
 * Drives a harmless monster that follows its target but keeps a set distance, shoving the target
 * back when it comes too near. Idle searches every frame and switches to Chase once the target is
 * at least _stopAtRange away. Chase repaths toward it and drops back to Idle inside three quarters
 * of that range; the gap between the two thresholds keeps it from flipping states at one distance.
 * OnMessage can cut into either loop: a successful stun roll goes to Stun, fatal damage sets _dead
 * and goes to Death, and an attack while idle starts a chase on the attacker.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Attributes;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;

using Road.Components;
using Road.Components.Ai;
using Road.Messages;
using Road.Services;

using System.Numerics;
using Bang.Components;
using Murder.Core.Ai;

namespace Road.StateMachines;

[EventMessages("aggro", "deaggro", "stun", "recover")]
public class MonsterHarmless : EnemyStateMachine
{
    public bool _isIdle;

    protected override bool PersistStateOnSave => false;
    private bool _chasing;

    [Serialize, ShowInEditor, Slider(0, 1)] private readonly float _stunChanceBaseReduction = 1;

    [Serialize, ShowInEditor, Slider(0, 1)] private readonly float _stunDurationReduction = 1;
    /// <summary>
    /// At 32, Idle starts a chase from 32 units on, Chase stops below 24 (0.75 × 32), and pushes
    /// apply below 36.
    /// </summary>
    [Serialize, ShowInEditor] private readonly float _stopAtRange = 32;

    public MonsterHarmless()
    {
        State(Idle);
    }

    protected override void OnMessage(IMessage message)
    {
        if (message is StunMessage stun)
        {
            if (_dead || stun.Chance == 0) return;

            // Both factors add to the incoming values: Duration 1 and Chance 0.2 become 1.3 s and
            // 0.75 at the default factors of 1.
            float duration = stun.Duration + 0.3f * _stunDurationReduction;
            var result = AiServices.TryToStun(Entity, stun, stun.Chance + 0.55f * _stunChanceBaseReduction, duration);

            if (result)
            {
                Transition(Stun);
            }

            return;
        }

        if (message is AnimationEventMessage)
        {
            return;
        }

        if (message is FatalDamageMessage)
        {
            _dead = true;
            Transition(Death);
            return;
        }

        if (message is AttackedByMessage attackedBy)
        {
            // Only an idle monster reacts, and only to a valid attacker that has a threat
            // component; otherwise the current target is kept.
            if (_isIdle)
            {
                Entity? target = AiServices.GetValidTarget(World, attackedBy.Attacker);
                if (target is not null && target.HasThreat())
                {
                    _target = attackedBy.Attacker;
                    
                    Transition(Chase);
                }
            }
        }
    }

    private IEnumerator<Wait> Stun()
    {
        _isIdle = false;

        var targetEntity = AiServices.GetValidTarget(World, _target);
        Vector2 direction = targetEntity is not null ?
            -(targetEntity.GetGlobalPosition() - Entity.GetGlobalPosition()).Normalized() * 240f :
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
        Entity.SetAnimationOverload("spawn", ignoreFacing: false, loop: true);
        yield return Wait.ForMessage<AnimationCompleteMessage>();
        yield return GoTo(Idle);
    }

    private IEnumerator<Wait> Idle()
    {
        // Clears any path or move order and sets friction to 0.5 before idling.
        Entity.RemoveMoveTo();
        Entity.RemovePathfind();
        Entity.SetFriction(0.5f);
        
        _isIdle = true;
        GameLogger.Log("Entered Idle state");

        var faction = Entity.GetFaction().Faction;

        while (true)
        {
            yield return Wait.NextFrame;

            // Searches every frame, and the target is pushed here too, so a close target is shoved
            // even while the monster stands still.
            int? targetId = SearchForTargetNearby(faction);
            if (targetId != null)
            {
                int id = targetId.Value;
                var target = World.TryGetEntity(id);
                if (target is not null)
                {
                    _target = id;
                    Vector2 myPosition = Entity.GetGlobalPosition().ToPoint();
                    Vector2 delta = target.GetGlobalPosition().ToPoint() - myPosition;
                    float distanceSq = delta.LengthSquared();
                    PushAwayTarget(target, delta, distanceSq);

                    // At 32 this is distanceSq 1024 or more.
                    if (distanceSq >= Math.Pow(_stopAtRange, 2))
                    {
                        yield return GoTo(Chase);
                    }
                }
            }
        }
    }

    private IEnumerator<Wait> Chase()
    {
        if (!_chasing)
        {
            Entity.SendAnimationEventMessage("aggro");
            _chasing = true;
        }

        _isIdle = false;

        var targetPosition = Entity.GetGlobalPosition().ToPoint();
        // Raised on every entry into Chase, centred on the monster's own position.
        AiServices.Alert(World, targetPosition, 64, _target);

        // Repath checks run about every 0.1 s; each one with the target beyond 48 units and out of
        // sight costs one patience, so 50 unseen checks (about 5 s) return it to Idle.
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
                // Points from the monster to the target, the direction PushAwayTarget shoves
                // along.
                var delta = (Vector2)targetPosition - myPosition;
                float distanceSq = delta.LengthSquared();
                if (updatePathtime <= 0)
                {
                    // You can't see your prey anymore.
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

                    Entity.SetPathfind(targetPosition, PathfindAlgorithmKind.Astar);
                    updatePathtime = 0.1f;
                }
                else
                {
                    updatePathtime -= Game.DeltaTime;
                }

                PushAwayTarget(target, delta, distanceSq);

                // Below 24 units (distanceSq 576) it idles, and Idle will not chase again until
                // the target is 32 away.
                if (distanceSq < MathF.Pow(_stopAtRange * 0.75f, 2))
                {
                    yield return GoTo(Idle);
                }
            }
            else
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
    }

    /// <summary>
    /// Adds velocity to the target along delta, away from this monster, while it is within
    /// _stopAtRange + 4 (36 units, distanceSq &lt; 1296); the 1480 is scaled by Game.DeltaTime each
    /// frame it applies.
    /// </summary>
    private void PushAwayTarget(Entity target, Vector2 delta, float distanceSq)
    {
        if (distanceSq < Math.Pow(_stopAtRange + 4, 2))
        {
            PhysicsServices.AddVelocity(target, delta.Normalized() * 1480f * Game.DeltaTime);
        }
    }
}
