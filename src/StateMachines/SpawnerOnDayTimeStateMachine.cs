/*
 * Spawns entities from a spawner component on a schedule driven by the save's game time, up to a
 * maximum count. WaitToSpawn creates or reuses a tracker entity whose children are the spawned
 * entities. Each frame it shows "full" at the cap, schedules a spawn when none is set, flashes
 * "danger" just before the spawn time and, once that time passes, plays "spawn" and calls
 * SpawnEnemy. SpawnEnemy places the new entity and then either schedules the next spawn or stops
 * spawning, depending on the child count.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Core;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Road.Services;
using System.Numerics;

namespace Road.StateMachines;

[Requires(typeof(SpawnerOnDayTimeComponent), typeof(SpriteComponent), typeof(FactionComponent))]
public class SpawnerOnDayTimeStateMachine : StateMachine
{
    protected override bool PersistStateOnSave => false;
    public SpawnerOnDayTimeStateMachine()
    {
        State(WaitToSpawn);
    }

    IEnumerator<Wait> WaitToSpawn()
    {
        var faction = Entity.GetFaction();
        var animation = Entity.GetSprite();

        Entity tracked;
        // Add a root container tracker for the entities spawned with this spawner. 
        // This way when switching rooms we make sure its not gettiing cleared.
        if (!Entity.HasEntityTracker())
        {
            tracked = World.AddEntity();

            // this room is going to be destroyed when we go away but the save room will persist.
            Entity.SetEntityTracker(tracked.EntityId);
        }
        else
        {
            // Reuses the tracker already stored on the spawner, so entities spawned earlier still
            // count toward the maximum.
            tracked = World.GetEntity(Entity.GetEntityTracker().Target);
        }

        var save = SaveServices.GetOrCreateSave();
        
        while (true)
        {
            yield return Wait.NextFrame;
            // Rereads the component every frame because the scheduling below and SpawnEnemy
            // replace it with new values.
            var spawner = Entity.GetSpawnerOnDayTime();
            float currentTime = save.Time.Total;

            // Greater or equal, so "full" shows once the count reaches the maximum;
            // SpawnEnemy stops scheduling when it reaches it.
            if (tracked.Children.Length >= spawner.MaximumSpawn)
            {
                EntityServices.PlaySpriteAnimationNext(Entity, "full");
                continue;
            }

            // A negative NextSpawn means nothing is scheduled. Spawn computes the next time from
            // the current save time.
            if (spawner.NextSpawn < 0)
            {
                Entity.SetSpawnerOnDayTime(spawner.Spawn(save.Time));
            }

            // Danger shows only from idle and only in the last 0.01 of time before NextSpawn. For
            // example, with NextSpawn at 5.0, times after 4.99 and before 5.0 qualify.
            if (spawner.NextSpawn >= 0 && currentTime > spawner.NextSpawn - 0.01f && currentTime < spawner.NextSpawn &&
                animation.CurrentAnimation == "idle")
            {
                EntityServices.TryPlaySpriteAnimation(Entity, "danger");
            }
            else
            {
                EntityServices.PlaySpriteAnimationNext(Entity, "idle");
            }

            if (spawner.NextSpawn >= 0)
            {
                // The entity is created only after the spawn animation reports completion.
                if (currentTime > spawner.NextSpawn && (animation.CurrentAnimation == "danger" || animation.CurrentAnimation == "idle"))
                {
                    EntityServices.TryPlaySpriteAnimation(Entity, "spawn");
                    yield return Wait.ForMessage<AnimationCompleteMessage>();
                    EntityServices.TryPlaySpriteAnimation(Entity, "idle");

                    SpawnEnemy(spawner, faction, tracked);
                }
            }
        }
    }

    void SpawnEnemy(SpawnerOnDayTimeComponent spawner, FactionComponent faction, Entity tracked)
    {
        var parent = Entity.GetGlobalPosition();

        var created = AssetServices.TryCreate(World, spawner.EntityToSpawn);
        if (created is not null)
        {
            // Parenting to the tracker is what the "full" check and the maximum check count.
            tracked.AddChild(created.EntityId);

            // A SpawnPosition child fixes the spot and facing. Without one,
            // FindNextAvailablePosition searches for free space around a random point one cell
            // from the spawner, and the entity keeps its default position if nothing is found.
            var position = Entity.TryFetchChild("SpawnPosition");
            if (position is not null && position.GetGlobalPositionIfValid() is Vector2 newPosition)
            {
                created.SetPosition(newPosition);

                if (position.TryGetFacing() is FacingComponent facing)
                {
                    created.SetFacing(facing);
                }
            }
            else
            {
                Vector2 offset = Calculator.RandomPointInCircleEdge() * Grid.CellSize;

                if (PhysicsServices.FindNextAvailablePosition(World, created, parent, parent + offset, 25,
                        PhysicsServices.NextAvailablePositionFlags.RevertToParent |
                        PhysicsServices.NextAvailablePositionFlags.RandomizePositions |
                        PhysicsServices.NextAvailablePositionFlags.CheckInsideWalls) is Vector2 nextAvailable)
                {
                    created.SetPosition(nextAvailable);
                }
            }
                

            created.SetFaction(faction);
        }
            

        // Counts after adding, so the spawn that reaches the maximum stops the schedule. For
        // example, with a maximum of 3 and 2 children, the third child triggers StopSpawn.
        if (tracked.Children.Length < spawner.MaximumSpawn)
        {
            Entity.SetSpawnerOnDayTime(spawner.Spawn(SaveServices.GetOrCreateSave().Time));
        }
        else
        {
            Entity.SetSpawnerOnDayTime(spawner.StopSpawn());
        }
    }
}
