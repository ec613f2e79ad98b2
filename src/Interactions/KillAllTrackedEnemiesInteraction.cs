/*
 * Sends an animated fatal damage message to every entity that has an EnemyIdComponent at the
 * moment of the call. The interactor and interacted are not used.
 */
using Bang.Entities;
using Bang.Interactions;

using System.Collections.Immutable;

using Murder.Attributes;
using Murder.Core.Dialogs;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Utilities;

using Bang;
using Road.Components;

namespace Road.Interactions
{
    /// <summary>
    /// Kills all tracked enemies.
    /// </summary>
    public readonly struct KillAllTrackedEnemiesInteraction : IInteraction
    {
        public KillAllTrackedEnemiesInteraction() { }

        public void Interact(World world, Entity interactor, Entity? interacted)
        {
            // Entities are matched only by EnemyIdComponent, so enemies without it are left alive.
            var enemies = world.GetEntitiesWith(typeof(EnemyIdComponent));
            foreach (var entity in enemies)
            {
                entity.SendFatalDamageMessage(FatalDamageFlags.Animate);
            }
        }
    }
}
