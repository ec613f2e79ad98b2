/*
 * Runs battle areas. At startup it opens every faction-less target and clears any runtime counter.
 * When the player collides with an area, it wakes all of the area's targets, tags the living
 * enemies with the area's id and alerts them to the player. If any enemy is alive, it also plays
 * the looping alarm and closes the doors. The number of living enemies becomes the area's runtime
 * counter, which BattleAreaCountDownSystem lowers as enemies lose their BattleAreaEnemy tag.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Messages.Physics;
using Murder.Messages;
using Murder.Services;
using Road.Components;
using Murder;
using Road.Services;

namespace Road.Systems
{
    [Filter(typeof(BattleAreaComponent))]
    [Messager(typeof(OnCollisionMessage))]
    class BattleAreaSystem : IStartupSystem, IMessagerSystem
    {
        /// <summary>
        /// Leaves every battle area idle at startup: doors open and no counter.
        /// </summary>
        public void Start(Context context)
        {
            foreach (var battleArea in context.Entities)
            {
                var targets = battleArea.GetIdTargetCollection().Targets;

                // open doors
                foreach (var (_, id) in targets)
                {
                    var door = context.World.TryGetEntity(id);
                    if (door is null || door.HasFaction())
                        continue;

                    door.SetToggleDoor(ToggleDoorStyle.Open);
                }

                // remove runtime
                battleArea.RemoveBattleAreaRuntime();
            }
        }

        public void OnMessage(World world, Entity entity, IMessage message)
        {
            var onCollisionMessage = (OnCollisionMessage)message;
            var roadAudio = LibraryServices.GetSoundDatabase();

            // collision with player
            var violator = world.TryGetEntity(onCollisionMessage.EntityId);
            // Only collisions with the player start a battle; any other colliding entity is
            // ignored.
            if (violator is not null && violator.HasPlayer())
            {
                var targets = entity.GetIdTargetCollection().Targets.Values;

                // is there at leaste one enemy alive?
                int totalEnemies = 0;
                foreach (var id in targets)
                {
                    var enemy = world.TryGetEntity(id);
                    if (enemy is not null)
                    {
                        // Every existing target is activated, doors included, before the alive
                        // test runs.
                        enemy.Activate();

                        // An entity counts as alive if it has a faction plus health, or a child
                        // named "Health". A door without a faction can only count through such a
                        // child.
                        bool isEnemyAlive = (enemy.HasFaction() && enemy.HasHealth()) || enemy.HasChild("Health");
                        if (isEnemyAlive)
                        {
                            ++totalEnemies;
                            // The tag links the enemy back to this area so that
                            // BattleAreaCountDownSystem can find the area when the tag is removed.
                            enemy.SetBattleAreaEnemy(entity.EntityId);
                            enemy.SendAttackedByMessage(Game.Now, violator.EntityId);
                        }
                    }
                }

                // With zero living enemies, no alarm plays and the doors keep their current state.
                if (totalEnemies > 0)
                {
                    SoundServices.Play(
                        roadAudio.ServerAlarm,
                        SoundLayer.Sfx,
                        SoundProperties.Persist);

                    foreach (var id in targets)
                    {
                        var door = world.TryGetEntity(id);
                        if (door is null || door.HasFaction())
                            continue;

                        door.SetToggleDoor(ToggleDoorStyle.Close);
                    }
                }

                // The counter is written even when it is 0, and each new player collision recounts
                // and overwrites it.
                entity.SetBattleAreaRuntime(totalEnemies); // battle on; just set it again to reset the counter
            }
        }
    }
}
