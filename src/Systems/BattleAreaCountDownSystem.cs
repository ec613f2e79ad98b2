/*
 * Counts down a battle area's living enemies as each one loses its BattleAreaEnemy marker. When
 * the last one goes, it stops the alarm, clears the area's runtime counter and opens the area's
 * doors. BattleAreaSystem sets the counter when the player enters the area, and each removal seen
 * here stores the counter minus one through SetBattleAreaRuntime. Adding or changing the marker
 * does nothing.
 */
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Services;
using Road.Components;
using Road.Services;
using System.Collections.Immutable;
using Bang;

namespace Road.Systems
{
    /// <summary>
    /// Have to use removed because the battle area enemies will not be removed until a new frame
    /// </summary>
    [Watch(typeof(BattleAreaEnemyComponent))]
    public class BattleAreaCountDownSystem : IReactiveSystem
    {
        public void OnAdded(World world, ImmutableArray<Entity> entities)
        {
        }

        public void OnModified(World world, ImmutableArray<Entity> entities)
        {
        }

        public void OnRemoved(World world, ImmutableArray<Entity> entities)
        {
            var roadAudio = LibraryServices.GetSoundDatabase();

            foreach (var entity in entities)
            {
                // The BattleAreaEnemy component holds the id of the area that tagged this enemy.
                // The -1 fallback is used when the removed entity no longer carries the component.
                var battleArea = world.TryGetEntity(entity.TryGetBattleAreaEnemy()?.BattleArea ?? -1);

                if (battleArea is not null &&
                    battleArea.TryGetBattleAreaRuntime() is BattleAreaRuntimeComponent battleAreaRuntime)
                {
                    // The counter holds the enemies still alive before this removal. With a
                    // counter of 1 this removal was the last enemy, so the area finishes; with 3,
                    // the value 2 is stored and nothing opens. A counter of 0 or below also
                    // finishes the area.
                    if (battleAreaRuntime.Counter - 1 <= 0) // reached 0? open everything and stop esound
                    {
                        SoundServices.Stop(roadAudio.ServerAlarm, true);

                        // Once the runtime is removed, later removals from the same area fail the
                        // runtime check above and do nothing.
                        battleArea.RemoveBattleAreaRuntime();

                        var targets = battleArea.GetIdTargetCollection().Targets.Values;

                        // open doors
                        foreach (var id in targets)
                        {
                            var door = world.TryGetEntity(id);
                            // Targets with a Faction are the enemies that share this target list,
                            // so only faction-less targets are treated as doors.
                            if (door is null || door.HasFaction())
                                continue;

                            door.SetToggleDoor(ToggleDoorStyle.Open);
                        }
                    }
                    else
                    {
                        battleArea.SetBattleAreaRuntime(battleAreaRuntime.Counter - 1);
                    }
                }
            }
        }
    }
}
