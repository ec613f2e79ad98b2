/*
 * Decides when the player enters and leaves combat, based on the combat flags in the save's sound
 * blackboard. On startup it calls QuitCombat if the save already reports combat. While the player
 * is out of combat, each fixed update calls StartedCombatForPlayer for enemies that are in camera
 * or forced into combat. Messages from enemies can also start combat. While in combat, the
 * filtered context is checked, and the nearby-enemy test runs at most once per unit of Game.Now;
 * either can end combat through QuitCombat.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Core.Physics;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Road.Components.Interactions;
using Road.Messages;
using Road.Services;
using Steamworks;

namespace Road.Systems
{
    [Filter(typeof(IsEnemyComponent), typeof(InCameraComponent))]
    [Messager(typeof(AnimationEventMessage), typeof(AttackedByMessage), typeof(DamageReceivedMessage))]
    public class PlayerInCombatWatcherSystem : IFixedUpdateSystem, IMessagerSystem, IStartupSystem
    {
        /// <summary>
        /// Time of the last nearby-enemy check. It starts at zero, so the first in-combat tick
        /// always runs the check.
        /// </summary>
        float _lastCheckedAt;
        /// <summary>
        /// Calls QuitCombat at system startup when the save still reports the player in combat.
        /// </summary>
        public void Start(Context context)
        {
            var save = SaveServices.TryGetSave();
            if (save != null && save.SoundBlackboard.IsPlayerInCombat)
            {
                StoryServices.QuitCombat();
            }
        }

        /// <summary>
        /// Context id for entities with either IsEnemy or ForceAlwaysCombat. It is created on first
        /// use and reused afterwards.
        /// </summary>
        int? _contextId = null;
        public void FixedUpdate(Context context)
        {
            var save = SaveServices.GetOrCreateSave();
            var player = context.World.TryGetUniqueEntityPlayer();
            if (player == null)
            {
                // No player means there is nothing to fight, so every tick without one calls
                // QuitCombat.
                StoryServices.QuitCombat();
                return;
            }

            if (!save.SoundBlackboard.IsPlayerInCombat)
            {
                if (_contextId == null)
                {
                    _contextId = context.World.GetOrCreateContextIdFrom(ContextAccessorFilter.AnyOf, typeof(IsEnemyComponent), typeof(ForceAlwaysCombatComponent));
                }
                
                var enemies = context.World.GetEntitiesFrom(_contextId!.Value);
                if (enemies.Length > 0)
                {
                    foreach (var enemy in enemies)
                    {
                        // Entities come from the wider AnyOf context, so off-camera enemies are
                        // skipped unless they carry ForceAlwaysCombat.
                        if (!enemy.HasComponent<InCameraComponent>() && !enemy.HasComponent<ForceAlwaysCombatComponent>())
                        {
                            continue;
                        }

                        // This call is made once for every qualifying enemy in this tick. It does
                        // not stop at the first one.
                        StoryServices.StartedCombatForPlayer(enemy.TryGetIsEnemy()?.Threat ?? default);
                    }
                }

                return;
            }

            if (!save.SoundBlackboard.IsPlayerInCombat && !save.SoundBlackboard.IsPlayerInCombatAndAttacking)
            {
                return;
            }

            // The system filter needs IsEnemy and InCamera, so an empty context means no enemy is
            // on camera.
            if (!context.HasAnyEntity)
            {
                StoryServices.QuitCombat();
                return;
            }

            // Throttle: with _lastCheckedAt 10 and Now 10.5, 11 > 10.5 returns early. At Now 11.2
            // the check runs and _lastCheckedAt becomes 11.2.
            if (_lastCheckedAt + 1 > Game.Now)
            {
                return;
            }
            _lastCheckedAt = Game.Now;

            if (!CombatServices.IsNearbyEnemyAlive(context.World, player, -1))
            {
                StoryServices.QuitCombat();
            }
        }

        public void OnMessage(World world, Entity entity, IMessage message)
        {
            var save = SaveServices.GetOrCreateSave();
            // Messages are ignored while the player is in combat and attacking.
            if (save.SoundBlackboard.IsPlayerInCombatAndAttacking)
            {
                return;
            }

            var player = world.TryGetUniqueEntityPlayer();
            if (player == null)
            {
                return;
            }

            bool shouldInteract = false;
            // An "aggro" or "attack" animation event from the enemy counts as engagement.
            if (message is AnimationEventMessage ae)
            {
                if (ae.Event == "aggro")
                {
                    shouldInteract = true;
                }
                else if (ae.Event == "attack")
                {
                    shouldInteract = true;
                }
            }
            else if (message is AttackedByMessage ap)
            {
                // An attack only counts when the player is the attacker.
                if (ap.Attacker == player.EntityId)
                {
                    shouldInteract = true;
                }
            }

            if (shouldInteract && !save.SoundBlackboard.IsPlayerInCombat)
            {
                // The threat comes from the messaged entity's IsEnemy component, or the default
                // when it has none.
                StoryServices.StartedCombatForPlayer(entity.TryGetIsEnemy()?.Threat ?? default);
            }
        }
    }
}
