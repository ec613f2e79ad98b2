/*
 * Puts the player into combat when an enemy attacks them. The attacker is resolved to its root
 * entity so that damage from a child entity counts as coming from its parent. If that root is an
 * enemy, combat starts with the enemy's threat.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Components;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Road.Messages;
using Road.Services;

namespace Road.Systems
{
    [Filter(typeof(PlayerComponent))]
    [Messager(typeof(AttackedByMessage))]
    public class PlayerInCombatWatchDamageSystem : IMessagerSystem
    {
        public void OnMessage(World world, Entity entity, IMessage message)
        {
            var save = SaveServices.GetOrCreateSave();
            if (save.SoundBlackboard.IsPlayerInCombat)
            {
                // Once in combat, later hits do not restart it.
                return;
            }

            AttackedByMessage attackPointMessage = (AttackedByMessage)message;
            var attacker = world.TryGetEntity(attackPointMessage.Attacker);
            // If the attacker entity is gone, the hit does not start combat.
            if (attacker is not null)
            {
                attacker = attacker.FindRootEntity();
                var isEnemy = attacker.TryGetIsEnemy();
                // A root without an IsEnemy component, such as a neutral or environmental source,
                // does not start combat.
                if (isEnemy != null)
                {
                    StoryServices.StartedCombatForPlayer(isEnemy.Value.Threat);
                }
            }
        }
    }
}
