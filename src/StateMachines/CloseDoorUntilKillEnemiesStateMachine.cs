/*
 * Locks the player inside an area until the enemies in it are gone. It waits for an
 * InteractMessage on the "trigger" target, then takes a snapshot of the enemies overlapping this
 * entity's collider. If there are none, it returns to waiting. Otherwise it closes "door1" and
 * "door2" and reveals any enemies hidden at alpha 0 with an "appear" animation. Those enemies stay
 * frozen and unable to take damage for 0.66 seconds. It then polls once per second and reopens
 * both doors when the player leaves or every cached enemy is inactive, before looping back to the
 * trigger.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder.Services;
using Road.Components;
using System.Collections.Generic;
using Murder.Components;
using Murder.Messages;

namespace Road.StateMachines
{
    /// <summary>
    /// Closes the door until all enemies are killed
    /// </summary>
    public class CloseDoorUntilKillEnemiesStateMachine : CutsceneStateMachine
    {
        /// <summary>
        /// Rebuilt on each entry to KeepPlayerInside and read only by that state.
        /// </summary>
        private readonly List<Entity> _enemiesCache = new();
        public CloseDoorUntilKillEnemiesStateMachine()
        {
            State(WaitUntilInside);
        }

        public IEnumerator<Wait> WaitUntilInside()
        {
            var trigger = this.FetchRequiredTarget("trigger", nameof(WaitUntilInside));

            // Waits until someone steps on the trigger
            yield return Wait.ForMessage<InteractMessage>(trigger);

            yield return GoTo(KeepPlayerInside);
        }
        
        public IEnumerator<Wait> KeepPlayerInside()
        {
            InitializeCache();
            // If no enemies were inside the area, the doors are never closed; the machine waits
            // one frame and rearms the trigger.
            if (_enemiesCache.Count == 0)
            {
                yield return Wait.NextFrame;
                yield return GoTo(WaitUntilInside);
            }
            
            var door1 = this.FetchRequiredTarget("door1", nameof(KeepPlayerInside));
            var door2 = this.FetchRequiredTarget("door2", nameof(KeepPlayerInside));

            door1.SendCloseMessage();
            door2.SendCloseMessage();

            yield return Wait.ForSeconds(1);

            // Reveal the enemies that are not visible
            foreach (var enemy in _enemiesCache)
            {
                // Only fully transparent enemies are revealed; visible ones keep their state and
                // are just unfrozen below.
                if (enemy.TryGetAlpha() is { } alpha && alpha.Alpha == 0)
                {
                    enemy.RemoveAlpha();
                    enemy.PlayAnimationOverload("appear", AnimationOverloadProperties.IgnoreFacing);
                    enemy.SetFreezeAgent();

                    // Don't damage things you can't see
                    enemy.TryFetchChild("Health")?.Deactivate();
                }
            }

            yield return Wait.ForSeconds(0.66f);

            // Remove old state and enter a new one
            foreach (var enemy in _enemiesCache)
            {
                enemy.RemoveFreezeAgent();
                enemy.TryFetchChild("Health")?.Activate();
            }

            // With three cached enemies, one still active keeps the doors shut. Because the check
            // runs once per second, the doors can open up to a second after the last enemy
            // deactivates.
            while (Entity.HasPlayerInside())
            {
                var hasAnyoneDying = false;
                foreach (var entity in _enemiesCache)
                {
                    if (entity.IsActive)
                    {
                        hasAnyoneDying = true;
                        break;
                    }
                }

                if (!hasAnyoneDying)
                {
                    break;
                }
                
                yield return Wait.ForSeconds(1);
            }

            door1.SendOpenMessage();
            door2.SendOpenMessage();
            
            yield return GoTo(WaitUntilInside);
        }
        
        private void InitializeCache()
        {
            _enemiesCache.Clear();

            // Enemies that enter the collider after this snapshot are not tracked.
            foreach (var collider in Entity.GetCollisionCache().CollidingWith)
            {
                Entity? other = World.TryGetEntity(collider);
                if (other is not null && other.HasIsEnemy())
                {
                    _enemiesCache.Add(other);
                }
            }
        }
    }
}
