/*
 * Runs a hopping enemy that, once provoked or within 130 units of its start with line of sight to
 * the player, hops toward the player once or twice and then spawns a projectile prefab at its
 * position plus an offset. HopTowardsPlayer handles each hop's distance, obstacle clipping and
 * vertical arc.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.StateMachines;
using Murder.Utilities;
using Road.Components;
using Road.Services;
using System.Collections.Immutable;
using System.Numerics;


namespace Road.StateMachines.Enemies
{
    public class EnemyProjectileBlob : StateMachine
    {
        [Serialize] private readonly AssetRef<PrefabAsset> _projectile = default;
        [Serialize] private readonly Vector2 _attackOffset = default;

        public EnemyProjectileBlob()
        {
            State(Idle);
        }

        private IEnumerator<Wait> Idle()
        {
            // Detection is measured from where Idle began, not from the current position, so
            // hopping does not move the watched area; re-entering Idle re-captures it.
            Vector2 startPosition = Entity.GetPosition().ToVector2();

            while (true)
            {
                var player = World.TryGetUniqueEntityPlayer();

                // With no active player it waits a frame and restarts Idle.
                if (player is null || !player.IsActive)
                {
                    yield return Wait.NextFrame;
                    yield return GoTo(Idle);
                    yield break;
                }

                Vector2 origin = player.GetPosition().ToVector2();

                if (Entity.HasAttackedBy() || (Calculator.DistanceCheck(startPosition, origin, 130) && PhysicsServices.HasLineOfSight(World, startPosition, origin, 65)))
                {
                    // A coin flip adds an extra hop before the one that always precedes the
                    // attack.
                    if (Game.Random.FlipACoin())
                    {
                        yield return Wait.ForRoutine(HopTowardsPlayer(player));
                        yield return Wait.ForSeconds(0.2f);
                    }

                    // Let's jump.
                    yield return Wait.ForRoutine(HopTowardsPlayer(player));

                    // Attack
                    Entity.PlaySpriteAnimation("attack", "idle");

                    if (_projectile.TryAsset is PrefabAsset prefab)
                    {
                        Entity projectile = prefab.CreateAndFetch(World);
                        projectile.SetGlobalPosition(Entity.GetPosition().ToVector2() + _attackOffset);
                    }

                    // Waits one frame so the completion message awaited next belongs to the attack
                    // animation, then rests 0.2 to 1 s.
                    yield return Wait.NextFrame;
                    yield return Wait.ForMessage<AnimationCompleteMessage>();

                    yield return Wait.ForSeconds(Game.Random.NextFloat(0.2f, 1f));
                }
                else
                {
                    yield return Wait.NextFrame;
                }
            }
        }

        private IEnumerator<Wait> HopTowardsPlayer(Entity player)
        {
            if (player is null || !player.IsActive)
            {
                yield break;
            }

            Vector2 origin = player.GetPosition().ToVector2();
            Vector2 position = Entity.GetPosition().ToVector2();
            
            // Guards against normalizing a zero vector when both positions coincide.
            Vector2 direction = origin == position ? Vector2.Zero : Vector2.Normalize(origin - position);
            // The hop is 12 to 32 units but never longer than the gap; with the player 20 away and
            // a roll of 30, it is 20.
            Vector2 nextPoint = position + direction * Math.Min(Game.Random.NextFloat(12, 32), Vector2.Distance(position, origin));

            if (PhysicsServices.CollidesAt(World, Entity, nextPoint, 17))         
            {
                // When the landing spot collides, it lands 8 units short of the ray's hit point
                // along the hop direction.
                if (PhysicsServices.Raycast(World, position, nextPoint, 17, [Entity.EntityId], out var hit))
                {
                    nextPoint = hit.Point - direction * 8;
                }
                else
                {
                    GameLogger.Warning("There's something wrong with our Raycast logic in EnemyJumper.");
                }
            }

            float duration = 0.5f;
            float time = 0f;

            Entity.SetMoveToPerfect(nextPoint, duration, EaseKind.QuartIn);

            Entity.PlaySpriteAnimation("jump", "idle");

            while (time < duration)
            {
                time += Game.DeltaTime;

                float t = time / duration;

                // Places our entity on top of where it jumps.
                Entity.SetVerticalPosition(Calculator.Parabola(t) * 16, 0);

                yield return Wait.NextFrame;
            }

            Entity.PlaySpriteAnimation("bounce", "idle");
            // Each hop ends with a bounce and a random 0.5 to 2 s rest, so a hop takes 1 to 2.5 s
            // in all.
            yield return Wait.ForSeconds(Game.Random.NextFloat(0.5f, 2f));
        }
    }
}
