/*
 * Runs an enemy as a set of coroutine states that share `_target` and `_state`. Idle polls for a
 * target every frame, and Chase walks toward a point beside that target. Chase hands off to Slash
 * when the target is close, or to Attack when the target is lined up on an axis with a clear line.
 * Attack fires a ray that is drawn and does damage for about a second. Stun and Death are entered
 * from `OnMessage` rather than from another state.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Numerics;
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Messages;
using Murder.Services;
using Murder.StateMachines;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;
using Murder;
using Murder.Helpers;
using System.Runtime.InteropServices;

namespace Road.StateMachines
{
    [EventMessages("stun", "recover")]
    public partial class EnemyPossessorOnCorpseStateMachine : EnemyStateMachine
    {
        protected override bool PersistStateOnSave => false;

        /// <summary>
        /// Prefab spawned at the entity's position once the death animation completes.
        /// </summary>
        [GameAssetId<PrefabAsset>]
        public readonly Guid SpiderOnDeath = Guid.Empty;

        /// <summary>
        /// Prefab that replaces this entity at the end of Death.
        /// </summary>
        [GameAssetId<PrefabAsset>]
        public readonly Guid CorpseOnDeath = Guid.Empty;


        /// <summary>
        /// Tracks which state is running so `OnMessage` can allow a stun only during Attack. Slash
        /// never sets it, so it keeps the Chase value while slashing.
        /// </summary>
        EnemyState _state = EnemyState.Idle;
        enum EnemyState
        {
            Wake,
            Idle,
            Chase,
            Attack,
            Stun,
            Dead,
        }

        /// <summary>
        /// Length of the attack ray and the value `_range` is reset to when an attack starts.
        /// </summary>
        const int _maxRange = 300;          // Max distance to chase
        /// <summary>
        /// Written each frame of Attack with the distance to whatever the ray hit; the custom draw
        /// set in Attack passes it to `DrawRange`.
        /// </summary>
        float _range = _maxRange;            // How far can we see

        [Serialize]
        readonly Portrait _blastPointEffect = new();
        [Serialize]
        readonly Portrait _connectorEffect = new();

        readonly float _fadeoutDuration = 0.5f;
        /// <summary>
        /// Null while the ray is active; Attack sets it to `Game.Now` when the ray ends.
        /// </summary>
        float? _fadeOut = null;             // Time when the fadeout started

        /// <summary>
        /// Four candidate walk points reused by every Chase frame; a slot left at `int.MaxValue`
        /// was not picked.
        /// </summary>
        readonly Point[] _walkTargetsCache = new Point[4];

        public EnemyPossessorOnCorpseStateMachine()
        {
            // The machine always starts in Idle.
            State(Idle);
        }

        private IEnumerator<Wait> Wake()
        {
            _state = EnemyState.Wake;
            // The "wake" animation overload is played here, and the state returns to Idle once an
            // `AnimationCompleteMessage` arrives.
            Entity.SetAnimationOverload("wake", false, true);

            yield return Wait.ForMessage<AnimationCompleteMessage>(5);
            yield return GoTo(Idle);
        }

        private IEnumerator<Wait> Idle()
        {
            // The action is removed before going to Wake so that when Wake returns to Idle this
            // branch is skipped and the enemy does not wake again.
            if (Entity.HasAction())
            {
                Entity.RemoveAction();
                yield return GoTo(Wake);
            }

            _state = EnemyState.Idle;

            // Faction is read once on entry and reused for every search.
            Factions faction = Entity.GetFaction().Faction;

            while (true)
            {
                yield return Wait.NextFrame;

                // The found target is stored in `_target`, which Chase, Slash, Attack and Stun all
                // read.
                if (SearchForTargetNearby(faction) is int target)
                {
                    _target = target;
                    yield return GoTo(Chase);
                }
            }
        }

        private IEnumerator<Wait> Chase()
        {
            _state = EnemyState.Chase;

            // Offset from the target at which the enemy tries to stand before attacking; it
            // shrinks on each retry below.
            const int min_distance_to_start_charge = 100;
            // The enemy's own id, so raycasts do not hit its own body.
            var ignoreRaycast = ImmutableArray.Create(Entity.EntityId);

            // Starts at zero so the first frame sets a path at once.
            float lastPathfindUpdate = 0;

            // Resolved once on entry; if the entity later goes inactive the state falls back to
            // Idle.
            var target = World.TryGetEntity(_target);

            while(true)
            {
                if (target is null || !target.IsActive)
                {
                    yield return GoTo(Idle);
                    yield break;
                }

                var targetPosition = target.GetGlobalPosition().ToPoint();
                var walkTarget = targetPosition;
                
                var myGridPosition = Entity.GetGlobalPosition().ToPoint();
                var delta = (targetPosition - myGridPosition).ToVector2();
                // Sign of each axis; a target at delta (50, -30) gives direction (1, -1), and a
                // zero delta on an axis gives 0 there.
                var direction = new Point(Math.Sign(delta.X), Math.Sign(delta.Y));
                
                // Squared lengths avoid a square root; this means "closer than 24 units".
                if (delta.LengthSquared() < 24 * 24)
                {
                    // Slash if close enough
                    yield return GoTo(Slash);
                }
                
                {
                    {
                        // Clear all slots to the sentinel before this frame's search.
                        for (int i = 0; i < 4; ++i)
                        {
                            _walkTargetsCache[i] = new Point(int.MaxValue);
                        }

                        float directionMultiplier = 1;
                        bool didPick = false;

                        // A candidate is rejected if its grid cell has collision for these flags.
                        // Otherwise it is accepted only if a raycast from it to the target hits
                        // the player or an entity with health.
                        bool DoesPointHaveChanceToHit(Point p)
                        {
                            var gridPosition = GridHelper.ToGrid((Vector2)p);

                            const int attack_occupier_flags = 69;
                            
                            if (World.TryGetUniqueMap()?.Map is {} map && map.HasCollision(gridPosition.X, gridPosition.Y, attack_occupier_flags))
                            {
                                return false;
                            }

                            const int max_lock_target = 29;
                            
                            if (PhysicsServices.Raycast(World, (Vector2)p, targetPosition, max_lock_target,
                                                      ignoreRaycast, out var hit) &&
                                hit.Entity is not null && (hit.Entity.HasPlayer() || hit.Entity.HasHealth()))
                            {
                                return true;
                            }
                            
                            return false;
                        }

                        // Tries the candidates at multipliers 1, 0.75, 0.5, 0.25 and 0, giving
                        // offsets of 100, 75, 50, 25 and 0. Several slots can be filled in the
                        // same pass.
                        while (!didPick)
                        {
                            {
                                // Subtracting `direction` puts slots 0 and 1 on the enemy's side
                                // of the target; slots 2 and 3 add it and land on the far side.
                                Point targetLeft = new Point(targetPosition.X, targetPosition.Y - direction.Y * min_distance_to_start_charge * directionMultiplier);
                                if (DoesPointHaveChanceToHit(targetLeft))
                                {
                                    _walkTargetsCache[0] = targetLeft;
                                    didPick = true;
                                }
                            }
                            {
                                Point targetUp = new Point(targetPosition.X - direction.X * min_distance_to_start_charge * directionMultiplier, targetPosition.Y);
                                if (DoesPointHaveChanceToHit(targetUp))
                                {
                                    _walkTargetsCache[1] = targetUp;
                                    didPick = true;
                                }
                            }
                            {
                                Point targetRight = new Point(targetPosition.X + direction.X * min_distance_to_start_charge * directionMultiplier, targetPosition.Y);
                                Point targetDown = new Point(targetPosition.X, targetPosition.Y + direction.Y * min_distance_to_start_charge * directionMultiplier);
                                // Only one far-side point is kept per pass; the sideways point is
                                // tried only when the vertical one fails.
                                if (DoesPointHaveChanceToHit(targetDown))
                                {
                                    _walkTargetsCache[2] = targetDown;
                                    didPick = true;
                                }
                                else if (DoesPointHaveChanceToHit(targetRight))
                                {
                                    _walkTargetsCache[3] = targetRight;
                                    didPick = true;
                                }
                            }
                            directionMultiplier -= 0.25f;
                            // After the pass at multiplier 0 it becomes -0.25, so the loop gives
                            // up and walks straight at the target.
                            if (directionMultiplier < 0)
                            {
                                walkTarget = targetPosition;
                                break;
                            }
                        }
                        
                        
                        // The picked slot nearest the enemy by squared distance becomes the walk
                        // target.
                        if (didPick)
                        {
                            int pickIndex = 0;
                            float distance = float.MaxValue;
                            // choose the closest target
                            for (int i = 0; i < _walkTargetsCache.Length; ++i)
                            {
                                var target2 = (Vector2)_walkTargetsCache[i];
                                if (target2.X == float.MaxValue) continue;
                                
                                float d = (target2 - (Vector2)myGridPosition).LengthSquared();
                                if (d < distance)
                                {
                                    distance = d;
                                    pickIndex = i;
                                    walkTarget = _walkTargetsCache[pickIndex];
                                }
                            }
                        }
                    }
                    
                    
                    // Update direction to move towards
                    bool canShootTarget = Math.Abs(delta.X) < 4 || Math.Abs(delta.Y) < 4;
                    // The target must be within 300 units, within 4 units of one of the enemy's
                    // axes, and the mask-1 raycast toward it must hit nothing for the ray attack
                    // to start.
                    bool longRange = delta.LengthSquared() < 300*300;
                    bool raycastCanHit = PhysicsServices.Raycast(World, myGridPosition, targetPosition, 1, ignoreRaycast, out var hit);

                    if(canShootTarget && longRange && !raycastCanHit)
                    {
                        yield return GoTo(Attack);
                    }
                    // Pathfinding is refreshed at most once per second; between refreshes the last
                    // path is kept.
                    if (lastPathfindUpdate + 1 < Game.Now)
                    {
                        Entity.SetPathfind(walkTarget);
                        lastPathfindUpdate = Game.Now;
                    }
                }
                yield return Wait.NextFrame;
            }
        }
        
        /// <summary>
        /// Melee attack: faces the target, enables the "Slash" child only while the slash animation
        /// plays, then rests for a second and returns to Chase.
        /// </summary>
        private IEnumerator<Wait> Slash()
        {
            // Stray from moving
            Entity.StopMoving();
            var target = AiServices.GetValidTarget(World, _target);

            if (target is null || !target.IsActive)
            {
                yield return GoTo(Idle);
                yield break;
            }
            var initialPosition = Entity.GetGlobalPosition();
            var initialTargetPoint = target.GetGlobalPosition();
            // The wind-up facing uses four directions, while the strike below uses a direction
            // that can be vertical.
            Entity.SetFacing(DirectionHelper.FromVectorWith4Directions(initialTargetPoint - initialPosition));
            Entity.PlayAnimationOverload("slash-prepare", AnimationOverloadProperties.OverridePrevious);
            
            yield return Wait.ForMessage<AnimationCompleteMessage>(2); // slash up animation

            // `target` cannot become null here, but it may have been deactivated during the
            // wind-up.
            if (target is null || !target.IsActive)
            {
                yield return GoTo(Idle);
                yield break;
            }

            var targetPoint = target.GetGlobalPosition();
            var betterDirection = DirectionHelper.FromVectorWithVertical(targetPoint - initialPosition);
            Entity.SetFacing(betterDirection);
            
            Entity.PlayAnimationOverload("slash", AnimationOverloadProperties.None); // slash down animation

            // The child may be missing, so activation and deactivation are both null-conditional.
            var damageEntity = Entity.TryFetchChild("Slash");
            
            damageEntity?.Activate();
            
            yield return Wait.ForMessage<AnimationCompleteMessage>(1);
            
            damageEntity?.Deactivate();

            yield return Wait.ForSeconds(1f);
            yield return GoTo(Chase);
        }

        /// <summary>
        /// Ray attack: charges while facing the target, then casts a ray along that facing for
        /// about one second, damaging what it hits.
        /// </summary>
        private IEnumerator<Wait> Attack()
        {
            _state = EnemyState.Attack;

            // Stray from moving
            Entity.StopMoving();
            /* VARIABLES */
			const float entityRadius = 12;
			// Extra length cut from the drawn ray when it stops on something that is not an
			// entity.
			const float rayRange = 18;	// How wide is the ray we're shooting

			/* INITIALIZATION */
			Vector2 initialPosition = Entity.GetGlobalPosition();
			Direction direction;

			// Get Direction
			var target = AiServices.GetValidTarget(World, _target);

            // Same bail-out as in Slash, repeated after the charge because the target may
            // deactivate during it.
            if (target is null || !target.IsActive)
            {
                yield return GoTo(Idle);
                yield break;
            }

			var targetPoint = target.GetGlobalPosition();
			var delta = targetPoint - initialPosition;

			direction = DirectionHelper.FromVectorWith4Directions(delta);

            Entity.SetFacing(direction);
            Entity.PlayAnimationOverload("charge_s", AnimationOverloadProperties.OverridePrevious);

            yield return Wait.ForMessage<AnimationCompleteMessage>(2);

            if (target is null || !target.IsActive)
            {
                yield return GoTo(Idle);
                yield break;
            }
            
            // Play StartAttack animation
			targetPoint = target.GetGlobalPosition();
			// Facing is recomputed after the charge but from the original position, since the
			// enemy stopped moving.
			direction = DirectionHelper.FromVectorWith4Directions(targetPoint - initialPosition);

			Entity.SetFacing(direction);
            Entity.PlayAnimationOverload("attack", AnimationOverloadProperties.PlayCallbackAfter);

			/* PROCESS */
			_range = _maxRange;
            // The draw callback reads `_range` each render, so the drawn ray follows the per-frame
            // raycast below.
            Entity.SetCustomDraw((RenderContext r) => DrawRange(r));
			_fadeOut = null;

			// Do Attack
			float lastDamage = 0;
            // Damage is dealt at most once per 0.25 seconds, so a one-second ray deals roughly
            // four hits.
            const float invincibilityDuration = 0.25f;
			float fadeIn = 1; // Repeat this until we fade in

            // Counts down by frame time, so the loop lasts about one second whatever the frame
            // rate.
            while(fadeIn > 0)
            {
                fadeIn -= Game.DeltaTime;

                // Reset every frame so the ray is drawn long when the raycast hits nothing.
                _range = 1000;
                if (PhysicsServices.Raycast(World, initialPosition, initialPosition + DirectionHelper.ToVector(direction) * _maxRange, 13, [Entity.EntityId], out var hit))
                {
                    // Distance to the hit minus the body radius: a hit 100 units away gives 88,
                    // then 70 if the hit has no entity.
                    _range = (initialPosition - hit.Point).Length() - entityRadius;
                        
                    // Receive Damage
                    if (hit.Entity is not null && lastDamage + invincibilityDuration < Game.Now)
                    {
                        var receiver = hit.Entity;
                        // An entity without a damage receiver is damaged through its "Health"
                        // child instead, if it has one.
                        if(!receiver.HasDamageReceiver())
                        {
                            receiver = receiver.TryFetchChild("Health");
                        }

                        if(receiver is not null)
                        {
                            receiver.SendDamageReceivedMessage(Entity.EntityId, receiver.EntityId, hit.Point, new DamageInfo(1));
                        }

                        // The cooldown restarts even when no receiver was found.
                        lastDamage = Game.Now;
                    }

                    if(hit.Entity is null)
                    {
                        _range -= rayRange;
                    }
                }

                yield return Wait.NextFrame;
            }
            Entity.RemoveAnimationOverload();

            // Marks when the ray ended; the custom draw stays set while the enemy pauses for a
            // second before chasing again.
            _fadeOut = Game.Now;
            yield return Wait.ForSeconds(1f);

            yield return GoTo(Chase);
        }

        private IEnumerator<Wait> Stun()
        {
            _state = EnemyState.Stun;

            Vector2 knockback = Vector2.Zero;
            var target = AiServices.GetValidTarget(World, _target);
            if(target is not null)
            {
                // Knockback of 240 points away from the target; it stays zero when no valid target
                // exists.
                knockback = -((target.GetGlobalPosition() - Entity.GetGlobalPosition()).Normalized() * 240);
            }

            // Runs the shared stun routine to completion before returning to Idle.
            yield return Wait.ForRoutine(CombatServices.StunState(Entity, knockback));

            yield return GoTo(Idle);
        }

        /// <summary>
        /// Moves a damage entity out from this enemy and deactivates it after about a second.
        /// </summary>
        private IEnumerator<Wait> Blast(World world, Entity dmg, Vector2 targetDelta)
        {
            CameraServices.ShakeCamera(world, 0.15f, 0.3f);

            dmg.SetFaction(Entity.GetFaction());
            // With a unit `targetDelta`, the blast starts 32 units out and moves at 96 units along
            // it.
            dmg.SetGlobalPosition(Entity.GetGlobalPosition() + targetDelta * 32);

            float moveSpeed = 96;
            dmg.SetVelocity(targetDelta.X * moveSpeed, targetDelta.Y * moveSpeed); // Set speed of blast

            float stopAt = Game.Now + 1f;
            // Sends "attack-tile" every quarter second until one second has passed, about four
            // times.
            while (Game.Now < stopAt)
            {
                dmg.SendMessage(new AnimationEventMessage("attack-tile")); // Play fx on blast entity

                yield return Wait.ForSeconds(0.25f);
            }
                

            dmg.Deactivate();
        }

        /// <summary>
        /// Plays the death animation, spawns `SpiderOnDeath` at this position and swaps the entity
        /// for `CorpseOnDeath`.
        /// </summary>
        private IEnumerator<Wait> Death()
        {
            _state = EnemyState.Dead;
            Entity.StopMoving();
            Entity.PlayAnimationOverload("die", AnimationOverloadProperties.OverridePrevious);
            // The entity is flagged to be destroyed on the animation's last frame.
            Entity.SetDestroyOnAnimationComplete(DestroyOnAnimationCompleteFlags.LastFrame);
            
            yield return Wait.ForMessage<AnimationCompleteMessage>(2);
            
            AssetServices.Create(World, SpiderOnDeath).SetPosition(Entity.GetPosition());
            AssetServices.ReplaceEntity(World, Entity, CorpseOnDeath);

            yield return Wait.Stop;
        }

        protected override void OnMessage(IMessage message)
        {
            // The base handler runs first, before this class's handling.
            base.OnMessage(message);

            switch (message)
            {
                case StunMessage stun:
                    if (!_dead)
                    {
                        // A stun only applies while the ray attack runs and when the message
                        // carries a nonzero chance.
                        if (stun.Chance != 0 && _state == EnemyState.Attack)
                        {
                            float resistance = 1;
                            // With a resistance of 1, a stun of duration 1 becomes 1.3, and a
                            // chance of 0.2 is passed to `TryToStun` as 0.75.
                            float duration = stun.Duration + 0.3f * resistance;
                            if (AiServices.TryToStun(Entity, stun, stun.Chance + 0.55f * resistance, duration))
                            {
                                Transition(Stun);
                            }
                        }
                    }
                    break;

                case FatalDamageMessage death:
                    if (!_dead)
                    {
                        // Set before transitioning so a second fatal message cannot restart Death,
                        // and so later stuns are ignored.
                        _dead = true;
                        Transition(Death);
                    }
                    break;
                
                // "explode" animation events are matched and ignored.
                case AnimationEventMessage animationEvent when animationEvent.Event == "explode":
                    
                    break;
            }
        }
    }
}
