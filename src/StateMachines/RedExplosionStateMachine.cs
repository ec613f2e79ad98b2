/*
 * Sets up an explosion's damage and switches it on and off in step with the animation. If a child
 * named "Damage" exists and the entity has health, the health component is removed and the child's
 * damage dealer is given a value scaled from max health and the save's Charm level. The routine
 * then waits on animation events, each with a timeout, activates the damage child, and deactivates
 * it after one more event. With no "Damage" child the waits still run, and the null-conditional
 * calls do nothing.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Attributes;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components;
using System;
using System.Collections.Generic;

namespace Road.StateMachines
{
    public class RedExplosionStateMachine : StateMachine
    {
        public RedExplosionStateMachine()
        {
            State(Explode);
        }

        private IEnumerator<Wait> Explode()
        {
            // First update damage
            var damage = Entity.TryFetchChild("Damage");

            if (damage != null)
            {
                if (Entity.TryGetHealth()?.MaxHealth is int health)
                {
                    Entity.RemoveHealth();
                    var save = Services.SaveServices.GetOrCreateSave();
                    var library = Services.LibraryServices.GetRoadLibrary();

                    int level = save.GetLevel(library.Skills.Charm);

                    // Levels below 1 count as 1. Example: MaxHealth 30 at level 4 gives 30 * 4 /
                    // 10 = 12; at level 0 it gives 3.
                    int damageValue = Calculator.RoundToInt(health * Math.Max(1, level) / 10f);

                    if (damage.TryGetDamageDealer() is DamageDealerComponent dealer)
                    {
                        var info = dealer.Info;
                        // The record is copied with the new Damage, assigned back, and stored with
                        // SetDamageDealer so the entity keeps the new value.
                        info = info with { Damage = damageValue };
                        dealer.Info = info;

                        damage.SetDamageDealer(dealer);
                    }
                }
            }

            // Two events, or their 0.5 and 1 second timeouts, must pass before damage turns on. A
            // frame is waited after each event.
            yield return Wait.ForMessage<AnimationEventMessage>(0.5f);
            yield return Wait.NextFrame;
            yield return Wait.ForMessage<AnimationEventMessage>(1);
            yield return Wait.NextFrame;

            damage?.Activate();

            yield return Wait.ForMessage<AnimationEventMessage>(3);

            damage?.Deactivate();
        }
    }
}
