/*
 * Restores health or stamina to the interactor according to Mode, then destroys the interacted
 * entity unless DestroySelf is false.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder;
using Murder.Assets;
using Murder.Core;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Core.Ui;
using Road.Messages;
using Road.Services;
using Road.StateMachines;
using Road.Systems;

namespace Road.Interactions
{
    public readonly struct HealInteraction : IInteraction
    {
        public HealInteraction() { }
        public void Interact(World world, Entity interactor, Entity interacted)
        {
            var save = SaveServices.GetOrCreateSave();

            switch (Mode)
            {
                case HealMode.Health:
                    // Health is healed by a whole number, so the float amount is rounded first;
                    // stamina below takes it unrounded.
                    SaveServices.HealPlayer(world, save, interactor, amount.RoundToInt(), HealKind.Instant);
                    break;
                case HealMode.Stamina:
                    SaveServices.RecoverStamina(world, save, interactor, amount, StaminaAlertStyle.NoAlert, RecoverEffectFlags.PlaySounds);
                    break;
            }
            
            // Destruction runs whichever mode ran; a Mode outside the two cases heals nothing but
            // still destroys, and a null interacted entity is tolerated.
            if (DestroySelf)
            {
                interacted?.Destroy();
            }
        }
        
        public readonly HealMode Mode = HealMode.Health;
        public readonly float amount = 1.0f;
        public readonly bool DestroySelf = true;
    }
}
