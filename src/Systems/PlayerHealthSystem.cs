/*
 * Restores player health toward HealthTarget by one point per second of game time. If health is at
 * or above the target, the target is lowered or raised to match the current health.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Utilities;
using Road.Components;
using Road.Core;
using Road.Core.Skills;
using Road.Messages;
using Road.Services;
using System;
using System.Numerics;

namespace Road.Systems
{
    [Filter(typeof(PlayerComponent))]
    public class PlayerHealthSystem : IFixedUpdateSystem
    {
        /// <summary>
        /// Starting at negative infinity lets the first tick run at once.
        /// </summary>
        float _lastTick = float.NegativeInfinity;
        public void FixedUpdate(Context context)
        {

            if (!context.HasAnyEntity)
            {
                return;
            }

            if (Game.Now < _lastTick + 1f)
            {
                return;
            }
            _lastTick = Game.Now;

            var save = SaveServices.GetOrCreateSave();

            const int heartRestorationPerSecond = 1;
            if (save.HealthTarget > save.Health)
            {
                // For example, Health 3 and HealthTarget 5 give 4, then 5 one second later; the
                // clamp stops it from passing the target.
                save.SetPlayerHealth(context.World, Math.Clamp(save.Health + heartRestorationPerSecond, 0, save.HealthTarget));
            }
            else
            {
                // This keeps the target from staying below health, for example after healing from
                // another source.
                save.HealthTarget = save.Health;
            }
        }

    }
}
