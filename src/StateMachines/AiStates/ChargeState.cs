/*
 * Runs a charge attack as a coroutine. The entity first moves toward the target for two equal
 * waits, refreshing the target's position between them. It then optionally hops, and then dashes
 * along the last direction with a damage area attached. The dash velocity fades over the first
 * half of ChargeDuration, and friction brakes it in the second half, when the damage area is also
 * removed. ExitState clears the pathfinding, friction and move target the coroutine may leave
 * behind.
 */
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Utilities;
using N = System.Numerics;
using Murder.Core.Geometry;
using Bang;
using Bang.StateMachines;
using Bang.Systems;
using Bang.Entities;
using Murder.Core.Ai;

namespace Road.StateMachines.AiStates
{
    public class ChargeState : IAiTargetedState
    {
        /// <summary>
        /// Passed negated as the vertical position before the dash. A value of 0 or less skips both
        /// the hop and its wait.
        /// </summary>
        public readonly float JumpHeight = 100;
        /// <summary>
        /// Total approach time, split into two halves so the target position is refreshed once
        /// midway.
        /// </summary>
        public readonly float MoveToFirstDuration = 2;

        /// <summary>
        /// Multiplier on the agent's speed for the dash velocity.
        /// </summary>
        public readonly float SpeedBoost = 10;
        /// <summary>
        /// Seconds of the dash loop: the first half pushes and the second half brakes.
        /// </summary>
        public readonly float ChargeDuration = 2.3f;

        [GameAssetId(typeof(PrefabAsset))]
        public readonly Guid DamagePrefab = Guid.Empty;

        public ChargeState() { }

        public void EnterState(World world, Entity entity) 
        { }

        public void ExitState(World world, Entity entity)
        {
            entity.RemovePathfind();
            entity.RemoveFriction();
            entity.RemoveMoveTo();
        }

        public IEnumerator<Wait> State(World world, Entity entity, int targetId)
        {
            Entity? target = world.TryGetEntity(targetId);
            if (target is not null)
            {
                var agent = entity.GetAgent();
                N.Vector2 targetPosition = target.GetGlobalPosition();
                // Loaded up front, but only instantiated if the dash actually happens.
                var damagePrefab = Game.Data.GetAsset<PrefabAsset>(DamagePrefab);

                entity.SetMoveTo(targetPosition);
                yield return Wait.ForSeconds(MoveToFirstDuration / 2);

                // A destroyed target keeps its last known position here.
                UpdateTargetPosition(target, ref targetPosition);
                entity.SetMoveTo(targetPosition);
                yield return Wait.ForSeconds(MoveToFirstDuration / 2);
                
                N.Vector2 from = entity.GetGlobalPosition();
                UpdateTargetPosition(target, ref targetPosition);
                N.Vector2 delta = targetPosition - from;
                // Within 5 units (25 squared) there is no dash: pathfinding and route are dropped
                // instead, and the code goes straight to the closing pause.
                if (delta.LengthSquared() < MathF.Pow(5f, 2))
                {
                    entity.RemovePathfind();
                    entity.RemoveRoute();
                    // Too close to the target.
                }
                else
                {
                    // Cleared so the hop and dash start from rest.
                    entity.RemoveVelocity();
                    if (JumpHeight > 0)
                    {
                        entity.SetVerticalPosition(0, -JumpHeight, true);
                        // Waits between 100 and 1000 ms, chosen by 2D noise at the start position.
                        // For example, a noise value of 0.5 gives 550 ms, so entities at different
                        // spots hop for different times.
                        yield return Wait.ForMs(Calculator.LerpInt(100, 1000, NoiseHelper.Value2D(from.X, from.Y, 1)));
                    }

                    entity.RemoveDisableParticleSystem();
                    float chargeStart = Game.Now;
                    entity.SetAnimationOverload("walk", false);

                    // Normalized so the push magnitude depends only on speed, boost and progress.
                    // The earlier 5-unit check keeps this vector from being near zero.
                    delta = delta.Normalized();

                    entity.RemoveAgentImpulse();
                    entity.RemoveMoveTo();
                    entity.SetFacing(DirectionHelper.FromVector(delta));
                    // The damage area rides with the charger: it sits at zero offset, is
                    // reparented under the entity and shares its faction.
                    Entity damage = damagePrefab.CreateAndFetch(world);

                    damage.SetPosition(N.Vector2.Zero);
                    damage.Reparent(entity);
                    damage.SetFaction(entity.GetFaction());

                    try
                    {
                        while (Game.Now < chargeStart + ChargeDuration)
                        {
                            // p runs from 0 to 1 over the dash. With ChargeDuration 2.3, the push
                            // phase ends 1.15 s in.
                            float p = (Game.Now - chargeStart) / ChargeDuration;
                            if (p < 0.5f)
                            {
                                entity.RemoveFriction();
                                // Linear fade: with agent speed 50 and boost 10, the push is 500
                                // at p 0 and 300 at p 0.4.
                                N.Vector2 push = delta * agent.Speed * SpeedBoost * (1 - p);
                                entity.SetVelocity(push);
                            }
                            else
                            {
                                // The second half runs every frame, but the IsDestroyed check
                                // means the damage area is destroyed only once.
                                entity.SetFriction(0.2f);
                                entity.RemoveAnimationOverload();
                                if (!damage.IsDestroyed)
                                {
                                    damage.Destroy();
                                }
                            }
                            yield return Wait.NextFrame;
                        }
                    }
                    finally
                    {
                        // A charge cut short, or a frame that skips the second half, still removes it.
                        if (!damage.IsDestroyed)
                        {
                            damage.Destroy();
                        }
                    }
                }

                // Particles, re-enabled before the dash, are disabled again after a 100 ms pause.
                // The too-close branch also reaches this point.
                yield return Wait.ForMs(100);

                entity.SetDisableParticleSystem();
            }
            else
            {
                // With no target, pathfinding stops and one frame is yielded so the coroutine
                // still produces a wait.
                entity.RemovePathfind();
                yield return Wait.NextFrame;
            }
        }

        /// <summary>
        /// Leaves targetPosition untouched for destroyed targets, so the charge heads to where the
        /// target last was.
        /// </summary>
        private static void UpdateTargetPosition(Entity target, ref N.Vector2 targetPosition)
        {
            if (!target.IsDestroyed)
            {
                targetPosition = target.GetGlobalPosition();
            }
        }
    }
}
