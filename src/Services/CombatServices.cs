/*
 * Combat helpers used by gameplay systems. They cover floating damage and text popups, checks on
 * nearby or in-area enemies, a stun roll with the coroutine that plays the stun out, and pausing
 * and resuming the root enemies that overlap an area. Each popup is an unsaved entity whose draw
 * closure moves and fades it, and the closure destroys the entity once its time runs out, so
 * callers only spawn them. The area methods all read the area entity's collision cache and look up
 * each listed id in the world, skipping ids that no longer resolve.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Components.Interactions;
using Road.Core;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.Services;

internal static class CombatServices
{
    /// <summary>
    /// Spawns a floating number, or "miss", near the given position. The draw closure captures
    /// position, velocity and the start time, so each draw call keeps moving the same values until
    /// the entity destroys itself.
    /// </summary>
    public static void DrawHit(World world, int damage, Vector2 position, DamageType type)
    {
        Entity drawerEntity = world.AddEntity(new DoNotPersistEntityOnSaveComponent());
        float startedTime = Game.Now;

        bool isMiss = type.HasFlag(DamageType.Miss);
        bool isStamina = type.HasFlag(DamageType.Stamina);

        string text = isMiss ? "miss" : $"{damage}";
        bool isCritical = type.HasFlag(DamageType.Critical);

        Vector2 velocity;
        
        if (!isCritical)
        {
            // Ordinary hits fly out at 75 units per second in one of two cones, chosen by a coin
            // flip.
            Vector2 direction = Game.Random.FlipACoin() ? Game.Random.Direction(4.0142574f, 4.537856f) : Game.Random.Direction(4.886922f, 5.4105206f); // 30-degree cones.
            velocity = direction * 75f;
        }
        else
        {
            // A critical hit only drifts slowly upward, and the closure below never adds the
            // downward pull to it.
            velocity = Vector2Helper.Up * 15f; // A little bit of upwards velocity.
        }

        // The checks run in this order and the first matching flag wins: a Stamina hit takes slot
        // 7 even when it is also critical, and a Miss on the player gets the miss colour, not the
        // player one.
        Color color = isStamina ? Palette.Colors[7] :
            isMiss ? Palette.Colors[6] :
            type.HasFlag(DamageType.Player) ? Palette.Colors[8] :
            isCritical ? Palette.Colors[7] :
            type.HasFlag(DamageType.Sword) ? Palette.Colors[4] :
            Palette.Colors[7];

        // The closure also uses this value to normalise elapsed time.
        float duration = isCritical ? 1.5f : 0.6f;
        // A random offset of up to 5 units on each axis keeps several hits on the same spot from
        // overlapping exactly.
        position += new Vector2(Game.Random.NextFloat(-5, 5), Game.Random.NextFloat(-5, 5));

        drawerEntity.SetCustomDraw((RenderContext render) =>
        {
            // Normalised progress: 0.3 s into a 0.6 s hit gives 0.5, which halves the alpha of the
            // text, shadow and outline below.
            float time = (Game.Now - startedTime) / duration;

            if (time > 1f)
            {
                // Destroy doesn't return, so this last call still moves and draws the text.
                drawerEntity.Destroy();
            }

            if (!isCritical)
            {
                // Non-critical text gains 0.5 of downward velocity on every draw call, which bends
                // its flight into a fall.
                velocity += Vector2Helper.Down * 0.5f;
            }

            // While the game is paused the step is multiplied by zero, so the text holds its
            // place.
            position += velocity * (Game.Instance.IsPaused ? 0.0f : Game.DeltaTime);

            RenderServices.DrawText(render.GameUiBatch, 11, text, position, new DrawInfo(color * (1f - time), 0)
            {
                Shadow = Palette.Colors[1] * (1f - time),
                Outline = Palette.Colors[1] * (1f - time),
                CultureInvariant = true
            });
        });
    }

    /// <summary>
    /// Floats a text 5 units upward over one second while it fades out. Unlike DrawHit, the base
    /// position is never changed; the offset is worked out again from elapsed time on each draw.
    /// </summary>
    public static void SpawnTextEffect(World world, string text, Vector2 position, Color color)
    {
        Entity drawerEntity = world.AddEntity(new DoNotPersistEntityOnSaveComponent());
        float startedTime = Game.Now;

        drawerEntity.SetCustomDraw((RenderContext render) =>
        {
            float duration = 1f;
            // The clamp keeps time at or below 1, so the destroy branch below compares the raw
            // elapsed time against the duration.
            float time = Calculator.ClampTime(Game.Now - startedTime, duration);

            if (Game.Now - startedTime >= duration)
            {
                drawerEntity.Destroy();
            }

            Vector2 position2 = position + new Vector2(0, -time * 5);

            RenderServices.DrawText(render.GameUiBatch, 11, text, position2, new DrawInfo(color * (1f - time), 0)
            {
                Shadow = Palette.Colors[1] * (1f - time),
                Outline = Palette.Colors[1] * (1f - time),
                CultureInvariant = true
            });
        });
    }

    /// <summary>
    /// Checks if there is at least one alive enemy nearby the target, ignoring the specified entity ID (usually the target's entity ID).
    /// </summary>
    public static bool IsNearbyEnemyAlive(World world, Entity target, int ignoreEntityId = -1)
    {
        // A destroyed target never counts as having an enemy nearby.
        if (target.IsDestroyed) return false;

        // This is the square of a ten-cell radius, compared against LengthSquared below so no
        // square root is needed.
        float distanceLimit = MathF.Pow(Murder.Core.Grid.CellSize * 10, 2);
        System.Numerics.Vector2 targetPosition = target.GetPosition().ToVector2();
        // Only enemies that currently carry InCameraComponent are considered.
        ImmutableArray<Entity> entities = world.GetEntitiesWith(typeof(InCameraComponent), typeof(IsEnemyComponent));
        foreach (Entity entity in entities)
        {
            if (entity.EntityId == ignoreEntityId)
            {
                continue;
            }

            // An enemy with no Health child or no health component gives null here, which doesn't
            // equal 0, so it counts as alive.
            if (entity.TryFetchChild("Health")?.TryGetHealth()?.Health == 0)
            {
                continue;
            }

            // Check distance.
            System.Numerics.Vector2? position = entity.TryGetPosition()?.ToVector2();
            // && binds tighter than ||, so an enemy qualifies by being within the radius or by
            // having line of sight to the target at any distance. An enemy with no position can
            // still qualify through line of sight.
            if (position is Vector2 pos && (pos - targetPosition).LengthSquared() < distanceLimit 
                || PhysicsServices.HasLineOfSight(world, entity, target))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Stuns in two rolls. If the resistance roll fails, the stun lands outright; if it succeeds, a
    /// second roll decides. With resistance 0.5 and strength 0.8, that second roll is at 0.8 * 0.5
    /// = 0.4.
    /// </summary>
    internal static bool TryToStun(float resistance, float attackStrength)
    {
        if (Game.Random.TryWithChanceOf(resistance)) // You have this much resistance to being stunned ...
        {
            // ... but we know how strong our stun is. So we need to multiply by how good is our stun attack.
            float finalChance = attackStrength * (1f - resistance);
            return Game.Random.TryWithChanceOf(finalChance);
        }

        return true;
    }

    /// <summary>
    /// Coroutine that plays out a stun already stored in StunComponent, and ends at once when the
    /// entity has none. It lasts for whatever time remains until StunEnd at the moment it starts.
    /// </summary>
    public static IEnumerator<Wait> StunState(Entity entity, Vector2 knockback)
    {
        if (entity.TryGetStun() is not StunComponent stun)
        {
            yield break;
        }

        float duration = stun.StunEnd - Game.Now;

        entity.SetSquish(Murder.Utilities.EaseKind.CubeIn, Game.Now, duration, 0.2f);
        entity.SetVerticalPosition(2);
        entity.SetVelocity(knockback);
        // Clearing the impulse, move target, path and animation override keeps the entity's
        // earlier movement from carrying into the knockback.
        entity.RemoveAgentImpulse();

        // Disabling the agent keeps its own steering from overriding the knockback velocity, which
        // the 0.5 friction then slows.
        entity.AddDisableAgent();
        entity.SetFriction(0.5f);
        entity.RemoveMoveTo();
        entity.RemovePathfind();
        entity.RemoveAnimationOverload();

        if (duration > 2)
        {
            GameLogger.Warning($"Stun duration is too long, are you sure? {duration}s");
        }

        yield return Wait.ForSeconds(duration);

        // Only the agent disable is undone here; the friction and vertical position set above are
        // left as they are.
        entity.RemoveDisableAgent();
    }

    /// <summary>
    /// True only when the area is active, holds the player, has a collision cache, and no enemy in
    /// that cache has a threat other than Cute or Harmless. Health is not checked here, only which
    /// enemies the cache lists.
    /// </summary>
    public static bool IsPlayerInsideAndEnemiesDeadInArea(World world, Entity e)
    {
        if(!e.IsActive || !e.HasPlayerInside())
        {
            return false;
        }

        if (e.TryGetCollisionCache() is not CollisionCacheComponent cache)
        {
            return false;
        }

        foreach(int collisionEntityId in cache.CollidingWith)
        {
            Entity? collidingEntity = world.TryGetEntity(collisionEntityId);

            if(collidingEntity != null)
            {
                if(collidingEntity.TryGetIsEnemy() is IsEnemyComponent enemy)
                {
                    if(enemy.Threat != ThreatKind.Cute && enemy.Threat != ThreatKind.Harmless)
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Uses the same Cute/Harmless split as the area check: those two threats return false and
    /// every other threat returns true.
    /// </summary>
    public static bool IsHappyAboutKillingEnemy(ThreatKind threat)
    {
        if (threat == ThreatKind.Cute || threat == ThreatKind.Harmless)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Appends without clearing the list, so calling it twice with the same list can add an enemy
    /// twice. Only root entities are added, so enemy children listed in the cache are not added on
    /// their own.
    /// </summary>
    public static void GetEnemiesInArea(World world, Entity area, ref List<Entity> enemies)  
    {
        if (area.TryGetCollisionCache() is not CollisionCacheComponent cache)
        {
            return;
        }

        foreach (int collisionEntityId in cache.CollidingWith)
        {
            Entity? collidingEntity = world.TryGetEntity(collisionEntityId);

            if (collidingEntity is null)
                continue;

            if (!collidingEntity.Parent.HasValue && collidingEntity.HasIsEnemy())
            {
                enemies.Add(collidingEntity);
            }
        }
    }

    /// <summary>
    /// Stops each root enemy in the area and hides its health notifier. ResumeEnemiesInArea undoes
    /// each of these steps.
    /// </summary>
    public static void PauseEnemiesInArea(World world, Entity area)  
    {
        if (area.TryGetCollisionCache() is not CollisionCacheComponent cache)
        {
            return;
        }

        foreach (int collisionEntityId in cache.CollidingWith)
        {
            Entity? collidingEntity = world.TryGetEntity(collisionEntityId);

            if (collidingEntity is null)
                continue;

            if (!collidingEntity.Parent.HasValue && collidingEntity.HasIsEnemy())
            {
                collidingEntity.SendStopMessage();
                // Deactivate their health notifier
                collidingEntity.TryFetchChild("Health")?.Deactivate();
                collidingEntity.PauseAgent();
                collidingEntity.SetFreezeAgent();
            }
        }
    }
    
    /// <summary>
    /// Works on whatever the cache lists at call time, so an enemy that left the area after it was
    /// paused is not resumed here.
    /// </summary>
    public static void ResumeEnemiesInArea(World world, Entity area)  
    {
        if (area.TryGetCollisionCache() is not CollisionCacheComponent cache)
        {
            return;
        }

        foreach (int collisionEntityId in cache.CollidingWith)
        {
            Entity? collidingEntity = world.TryGetEntity(collisionEntityId);

            if (collidingEntity is null)
                continue;

            if (!collidingEntity.Parent.HasValue && collidingEntity.HasIsEnemy())
            {
                collidingEntity.UnpauseAgent();
                collidingEntity.RemoveAgentPause();
                collidingEntity.RemoveFreezeAgent();
                collidingEntity.SendStartMessage();
                // Activate their health notifier
                collidingEntity.TryFetchChild("Health")?.Activate();
            }
        }
    }
}
