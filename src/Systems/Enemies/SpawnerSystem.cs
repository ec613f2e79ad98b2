using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Road.Components;
using System.Numerics;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Services;
using Murder.Utilities;

namespace Road.Systems.Enemies;

/// <summary>
/// Runs on every entity that has a spawner, a position and a faction. Each spawner owns a separate
/// tracker entity, and the children of that tracker count the enemies it has spawned.
/// </summary>
[Filter(
    typeof(SpawnerComponent),
    typeof(PositionComponent),
    typeof(FactionComponent))]
class SpawnerSystem : IStartupSystem, IUpdateSystem
{
    /// <summary>
    /// Arms every spawner once at startup so that NextSpawn holds a real time before the first
    /// Update runs.
    /// </summary>
    public void Start(Context context)
    {
        foreach (Entity entity in context.Entities)
        {
            // initialized spawner
            entity.SetSpawner(entity.GetSpawner().Spawn());
        }
    }

    public void Update(Context context)
    {
        foreach (Entity entity in context.Entities)
        {
            SpawnerComponent spawner = entity.GetSpawner();
            var faction = entity.GetFaction();
            var spriteComponent = entity.GetSprite();
            // The tracker is found again through its id on each frame. If the tracked entity has
            // been destroyed, the lookup gives null and a new tracker is created below.
            var trackingEntity = entity.TryGetEntityTracker() is EntityTrackerComponent tracking ?
                context.World.TryGetEntity(tracking.Target) : null;

            if (trackingEntity == null)
            {
                // A new tracker starts with no children, so the spawn count starts again from zero
                // when the tracker is replaced.
                trackingEntity = context.World.AddEntity();
                entity.SetEntityTracker(trackingEntity.EntityId);
            }

            // If we've reached maximum spawn, don't spawn any new enemies
            if (trackingEntity.Children.Length >= spawner.MaximumSpawn)
            {
                // A spawner holding MaximumSpawn children or more takes this branch, so it is not
                // re-armed below while it is full.
                entity.PlaySpriteAnimationNext("full");
                continue;
            }

            // A negative NextSpawn means the spawner has been stopped. Once children die and the
            // count falls below the limit, it is re-armed here.
            if (spawner.NextSpawn < 0)
            {
                entity.SetSpawner(spawner.Spawn());
            }

            // If we are close to spawning, play the animation:
            if (spawner.NextSpawn >= 0 &&
                Game.Now > (spawner.NextSpawn - 2) &&
                Game.Now < spawner.NextSpawn &&
                spriteComponent.CurrentAnimation == "idle")
            {
                // Play danger one last time
                _ = entity.TryPlaySpriteAnimation("danger");
            }
            else
            {
                // Play idle animation otherwise
                entity.PlaySpriteAnimationNext("idle");
            }

            // Time to spawn
            if (spawner.NextSpawn >= 0 &&
                Game.Now > spawner.NextSpawn)
            {
                // Prepare animation to spawn:
                if (spriteComponent.CurrentAnimation == "danger" ||
                    spriteComponent.CurrentAnimation == "idle")
                {
                    // The first frame past NextSpawn only starts the spawn animation and skips the
                    // spawn. The enemy is created on a later frame, once the current animation is
                    // neither "danger" nor "idle".
                    _ = entity.TryPlaySpriteAnimation("spawn_start", "spawn_end", "idle");
                    continue;
                }

                SpawnEnemy(context, entity, spawner, faction, trackingEntity);
            }
        }
    }

    private static void SpawnEnemy(Context context, Entity e, SpawnerComponent spawner, FactionComponent faction, Entity tracked)
    {
        var transform = e.GetGlobalPosition();
        // This picks a random point on the edge of a unit circle and scales it by one grid cell,
        // so the spawn is aimed one cell away from the spawner in a random direction.
        var targetOffset = Calculator.RandomPointInCircleEdge() * Grid.CellSize;
        var spawn = AssetServices.TryCreate(context.World, spawner.EntityToSpawn);

        if (spawn != null)
        {
            // The child is added before the position is found, so the new enemy counts toward the
            // limit even if no free spot turns up.
            tracked.AddChild(spawn.EntityId);
            Vector2 spawnPosition = Point.Zero;
            var availablePosition = PhysicsServices.FindNextAvailablePosition(context.World, spawn, transform, transform + targetOffset,
                maxTries: 25,
                flags: PhysicsServices.NextAvailablePositionFlags.GoBackwardsWhenStuck | PhysicsServices.NextAvailablePositionFlags.CheckInOriginalPosition | PhysicsServices.NextAvailablePositionFlags.CheckOverlap);
            if (availablePosition is Vector2 pos)
            {
                // If no free position is found within 25 tries, spawnPosition stays at the zero
                // vector and is not set to the spawner's position.
                spawnPosition = pos;
            }

            spawn.SetPosition(spawnPosition);
            spawn.SetFaction(faction);
        }

        // Limit maximum spawn
        if (tracked.Children.Length < spawner.MaximumSpawn)
        {
            // Using strict less-than means a spawn that reaches exactly MaximumSpawn stops the
            // spawner, and no further timer is scheduled.
            e.SetSpawner(spawner.Spawn());
        }
        else
        {
            e.SetSpawner(spawner.StopSpawn());
        }
    }
}
