/*
 * Drives a timid enemy through coroutine states. Idle wanders inside an anchor rectangle and polls
 * IsSafe every frame. When the player comes near, it hands control to Worried, which either flees
 * or watches and builds a fear value. When fear fills, Worried awaits Call, which alerts nearby
 * enemies and starts CallCoroutine to animate two child entities. OnMessage can interrupt any
 * state with Stun, and FallForCutscene is a scripted sequence that also ends in Idle.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.StateMachines;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Components;
using Road.Data;
using Road.Messages;
using Road.Services;
using System.Numerics;


namespace Road.StateMachines.Enemies
{
    [EventMessages("alert-start",
                   "alert-stop",
                   "flee-start")]
    public class EnemyLuppa : EnemyStateMachine
    {
        /// <summary>
        /// Wander area, resolved on the first Idle entry and kept for every later entry.
        /// </summary>
        private IntRectangle? _anchorRectangle;

        /// <summary>
        /// Refetched on each Idle entry; either can be null when the child is absent, so every use
        /// goes through ?. .
        /// </summary>
        private Entity? _callFx;
        private Entity? _callCollider;

        public EnemyLuppa()
        {
            State(Idle);
        }

        private IEnumerator<Wait> Idle()
        {
            _callFx = Entity.TryFetchChild("CallFx");
            _callCollider = Entity.TryFetchChild("CallCollider");

            if (_anchorRectangle is null)
            {
                // Prefers the anchor target's collider bounding box at its global position;
                // without a target, collider or valid position it falls back to a 64 by 64 square
                // centered on this entity.
                var anchor = Entity.FetchTarget(World, "anchor");
                if (anchor is Entity e && e.TryGetCollider() is ColliderComponent collider && e.GetGlobalPositionIfValid() is Vector2 pos)
                {
                    _anchorRectangle = collider.GetBoundingBox(pos);
                }
                if (_anchorRectangle is null)
                {
                    _anchorRectangle = IntRectangle.CenterRectangle(Entity.GetPosition().ToVector2(), 64, 64);
                }
            }

            // Clears overload animations such as alert and any emote left by Worried, Stun or the
            // cutscene.
            Entity.RemoveAnimationOverload();
            Entity.TryFetchChild("Emote")?.Deactivate();

            Vector2 excursion = Vector2.Zero;
            SaveServices.GetOrCreateSave();
            
            while (true)
            {
                float timer = Game.Random.NextFloat(1, 3);
                excursion = Calculator.RandomPointInRectangle(_anchorRectangle ?? new(Entity.GetPosition().ToPoint() - new Point(-32), new (64)));
                // Casts toward the chosen point with layer mask 257; on a hit the goal is
                // shortened to the hit point so the walk does not aim past an obstacle.
                if (PhysicsServices.Raycast(World, Entity.GetPosition().ToVector2(), excursion, 257, [Entity.EntityId], out var hit))
                {
                    excursion = hit.Point;
                }
                Entity.SetMoveTo(excursion, 2, 6);
                while (timer > 0)
                {
                    // On danger it waits one frame, then switches to Worried and ends this
                    // routine.
                    if (!IsSafe())
                    {
                        yield return Wait.NextFrame;
                        yield return GoTo(Worried);
                        yield break;
                    }
                    timer -= Game.DeltaTime;
                    yield return Wait.NextFrame;
                }
                Entity.RemoveMoveTo();
                timer = Game.Random.NextFloat(1f, 2f);

                // One cycle in five pauses for a fixed 3 seconds facing down with look_around,
                // still polling safety; otherwise the next point is picked at once.
                if (Game.Random.TryWithChanceOf(0.2f))
                {
                    // Look around a bit
                    Entity.StopMoving();
                    Entity.SetFacing(Direction.Down);
                    Entity.PlayAnimationOverload("look_around", AnimationOverloadProperties.Loop);
                    timer = 3;
                    while (timer > 0)
                    {
                        if (!IsSafe())
                        {
                            yield return Wait.NextFrame;
                            yield return GoTo(Worried);
                            yield break;
                        }

                        timer -= Game.DeltaTime;
                        yield return Wait.NextFrame;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only when the unique player has a valid position within 75 units (by
        /// Calculator.DistanceCheck) and HasLineOfSight passes; with no player it reports safe.
        /// While a player exists it sets facing from the player-to-self vector on every call, so
        /// Idle's per-frame polling overrides facing.
        /// </summary>
        private bool IsSafe()
        {
            var target = World.TryGetUniqueEntityPlayer();


            // We don't know who we're looking at.
            if (target is not null && target.GetGlobalPositionIfValid() is Vector2 targetPosition)
            {
                var position = Entity.GetGlobalPosition();

                // Look towards target
                Entity.SetFacing(DirectionHelper.FromVector(position - targetPosition));

                if (Calculator.DistanceCheck(position, targetPosition, 75) && PhysicsServices.HasLineOfSight(World, position, targetPosition, 64))
                {
                    return false;
                }
            }
            return true;
        }

        private IEnumerator<Wait> Worried()
        {
            Entity.StopMoving();
            Entity.RemoveAnimationOverload();

            Entity.PlayStartledEmote(World);
            Entity.SetVerticalPosition(5, -50, true);
            // running gives hysteresis: flight starts under 70 units and continues until 120, so a
            // player at 100 keeps a fleeing enemy running but only alerts a calm one. fear rises
            // near the player, drains when far, and resets to 0 after each call.
            bool running = false;
            float fear = 0;

            while (true)
            {
                var target = World.TryGetUniqueEntityPlayer();


                // We don't know who we're looking at.
                if (target is null || target.GetGlobalPositionIfValid() is not Vector2 targetPosition)
                {
                    // A missing player or one without a valid position ends worry at once.
                    yield return GoTo(Idle);
                    yield break;
                }

                var position = Entity.GetGlobalPosition();

                Vector2 dt = targetPosition - position;

                float distance = dt.Length();
                if (distance < 70 || (distance < 120 && running))
                {
                    // Transition to flee state.
                    if (!running)
                    {
                        Entity.SendAnimationEventMessage("flee-start");
                    }

                    Entity.RemoveAnimationOverload();

                    // Look towards target
                    Direction target_direction = DirectionHelper.FromVector(-dt);
                    Direction current_direction = Entity.TryGetFacing()?.Direction ?? Direction.Right;

                    // It's not running if we haven't waited.
                    
                    if (!running && current_direction != target_direction)
                    {
                        Entity.SetFacingTurn(current_direction, target_direction, 0.2f);

                        // Wait braking
                        yield return Wait.ForSeconds(0.2f);
                    }
                    
                    running = true;
                    Entity.SetAgentImpulse(-dt.NormalizedWithSanity());

                    // Fear rises one unit per second while fleeing, so about 6 seconds of flight
                    // triggers a call, which is awaited before the loop resumes.
                    fear += Game.DeltaTime;
                    if (fear >= 6)
                    {
                        fear = 0;
                        yield return Wait.ForRoutine(Call());
                    }
                }
                else
                {
                    Direction target_direction = DirectionHelper.FromVector(dt);
                    Direction current_direction = Entity.TryGetFacing()?.Direction ?? Direction.Right;
                    running = false;
                    if (current_direction != target_direction)
                    {
                        Entity.SetFacingTurn(current_direction, target_direction, 0.2f);

                        // Wait braking
                        yield return Wait.ForSeconds(0.2f);
                    }

                    if (distance < 150)
                    {
                        // IsAlert keeps alert-start and the alert overload from restarting every
                        // frame.
                        if (!IsAlert())
                        {
                            Entity.SendAnimationEventMessage("alert-start");
                            Entity.PlayAnimationOverload("alert", AnimationOverloadProperties.OverridePrevious);
                        }
                        if (distance < 120)
                        {
                            // Between 70 and 120 units fear grows at half speed, so about 10
                            // seconds of watching there triggers a call.
                            fear += Game.DeltaTime / 2;
                            if (fear >= (5f))
                            {
                                fear = 0;
                                yield return Wait.ForRoutine(Call());
                            }
                        }
                    }
                    else
                    {
                        // At 150 units or more, fear drains one per second; from 0 it takes just
                        // over a second to fall below -1 and return to Idle.
                        if (IsAlert())
                        {
                            Entity.SendAnimationEventMessage("alert-stop");    
                        }
                        fear -= Game.DeltaTime;
                        if (fear < -1)
                        {
                            yield return GoTo(Idle);
                        }
                        Entity.RemoveAnimationOverload();
                    }
                }
                yield return Wait.NextFrame;

            }
        }

        /// <summary>
        /// True only when an overload animation is playing and its name starts with alert.
        /// </summary>
        private bool IsAlert()
        {
            if (Entity.TryGetAnimationOverload() is AnimationOverloadComponent animationOverload)
            {
                if (animationOverload.CurrentAnimation.StartsWith("alert"))
                {
                    return true;
                }
            }
            return false;
        }

        private IEnumerator<Wait> Call()
        {
            var facing = Entity.TryGetFacing()?.Direction ?? Direction.Right;

            _callFx?.Deactivate();
            // Looping call animation, mirrored when the stored facing is a flipped direction.
            Entity.PlayAnimationOverload("call", 
                AnimationOverloadProperties.Loop |
                AnimationOverloadProperties.RESUME_TRANSITION |
                (facing.Flipped() ? AnimationOverloadProperties.FLIP_HORIZONTAL : AnimationOverloadProperties.None));
            yield return Wait.NextFrame;
            var player = World.TryGetUniqueEntityPlayer();
            if (player is not null)
            {
                // Alert other enemies. 
                AiServices.Alert(World, Entity.GetGlobalPosition(), 400, player.EntityId);
            }

            // The effect sequence runs as a world coroutine, so Call does not await it and returns
            // once the call animation's completion message arrives.
            World.RunCoroutine(CallCoroutine());
            yield return Wait.ForMessage<AnimationCompleteMessage>(Entity, 1f);
        }

        /// <summary>
        /// After 0.3 s the effect turns on. Over 1.3 s the collider stays active at (0, time),
        /// scaled linearly from 0 to 1, for example 0.5 at time 0.65. The collider then turns off,
        /// and the effect one second later.
        /// </summary>
        private IEnumerator<Wait> CallCoroutine()
        {
            yield return Wait.ForSeconds(0.3f);
            _callFx?.Activate();

            float particleDuration = 1.3f;
            float time = 0;
            while (time < particleDuration)
            {
                time += Game.DeltaTime;
                _callCollider?.Activate();
                _callCollider?.SetPosition(0, time);
                _callCollider?.SetScale(Vector2.One * (time / particleDuration));
                yield return Wait.NextFrame;
            }
            _callCollider?.Deactivate();
            yield return Wait.ForSeconds(1f);

            _callFx?.Deactivate();
            
        }

        /// <summary>
        /// Knockback has length 240 and points away from the valid target; without one the stun has
        /// no push, and wandering resumes after StunState.
        /// </summary>
        private IEnumerator<Wait> Stun()
        {
            Vector2 impulse = Vector2.Zero;
            if (AiServices.GetValidTarget(World, _target) is Entity e)
            {
                impulse = -(e.GetGlobalPosition() - Entity.GetGlobalPosition()).Normalized() * 240;
            }

            yield return Wait.ForRoutine(CombatServices.StunState(Entity, impulse));


            yield return GoTo(Idle);
        }

        protected override void OnMessage(IMessage message)
        {
            if (message is StunMessage msg)
            {
                // Dead enemies and zero-chance messages are ignored; otherwise chance is raised by
                // 0.5 and duration by 0.3, and success interrupts the current state.
                if (_dead || msg.Chance == 0)
                {
                    return;
                }

                if (AiServices.TryToStun(Entity, msg, msg.Chance + 0.5f, msg.Duration + 0.3f))
                {
                    Transition(Stun);
                }
            }
        }

        /// <summary>
        /// Drops in facing right and walks 100 units right, then plays alert facing down for 2 s
        /// and walks 300 more right. It waits out each walk by polling IsMoving every frame.
        /// </summary>
        private IEnumerator<Wait> FallForCutscene()
        {
            yield return Wait.ForSeconds(2);

            Entity.SetVerticalPosition(5, -60, true);
            
            Entity.PlayAnimationOverload("fall",
                AnimationOverloadProperties.Loop);
            Entity.SetFacing(Direction.Right);

            yield return Wait.ForMessage<AnimationCompleteMessage>(1.5f);

            Entity.SetMoveTo(Entity.GetGlobalPosition() + new Vector2(100, 0));    

            while (Entity.IsMoving())
            {
                yield return Wait.NextFrame;
            }
            Entity.StopMoving();
            Entity.TurnFaceTowards(Direction.Down, 0.15f);
            yield return Wait.ForSeconds(0.15f);
            Entity.PlayAnimationOverload("alert", AnimationOverloadProperties.OverridePrevious);


            yield return Wait.ForSeconds(2);
            Entity.RemoveAnimationOverload();

            Entity.SetMoveTo(Entity.GetGlobalPosition() + new Vector2(300, 0));    
            while (Entity.IsMoving())
            {
                yield return Wait.NextFrame;
            }

            yield return GoTo(Idle);
        }
    }
}
