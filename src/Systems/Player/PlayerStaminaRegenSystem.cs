/*
 * Regenerates the player's temporary stamina each fixed step and keeps the stamina ratio on the
 * sound blackboard current. Start seeds TempStamina from Stamina. FixedUpdate applies any passive
 * drain, then regenerates unless a stamina cooldown or a dash is active. It plays a full-stamina
 * sound when regeneration reaches Stamina outside cinematics.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Services;
using Road.Components;
using Road.Services;

namespace Road.Systems.Player;

[Filter(ContextAccessorFilter.AllOf, typeof(PlayerComponent))]
public class PlayerStaminaRegenSystem : IFixedUpdateSystem, IStartupSystem
{
    public void FixedUpdate(Context context)
    {
        var save = SaveServices.GetOrCreateSave();

        if (!context.HasAnyEntity)
        {
            return;
        }

        var playerEntity = context.Entity;

        if (save.StaminaDrainingPerSecond != 0)
        {
            save.SpendStamina(context.World, -save.StaminaDrainingPerSecond * Murder.Game.FixedDeltaTime, Road.Core.Ui.StaminaAlertStyle.Passive);
        }
        // Rounded to tenths, so the sound value only changes in 0.1 steps: 37 out of 50 gives 0.7.
        var ratio = MathF.Round(save.Stamina / save.MaxStaminaWithModifiers, 1);
        if (save.SoundBlackboard.TotalStamina != ratio)
        {
            SaveServices.SetSoundValue("TotalStamina", ratio);
        }


        if (playerEntity.TryGetStaminaOnCooldown() is StaminaOnCooldownComponent cd)
        {
            // A higher StaminaRecover shortens the cooldown toward a quarter of its duration:
            // Duration 2 with StaminaRecover 3 gives 2 × (0.25 + 0.25) = 1 second, and values of 1
            // or less keep the full duration.
            if (cd.Start + cd.Duration * (.25f + .75f / Math.Max(1, save.StaminaRecover)) < Murder.Game.Now)
            {
                playerEntity.RemoveStaminaOnCooldown();
            }
            return;
        }

        if (playerEntity.HasDashing())
        {
            return;
        }

        var previous = save.TempStamina;
        var newTempStamina = save.TempStamina + Murder.Game.FixedDeltaTime * save.StaminaRecover;
        save.SetTempStamina(context.Entity, newTempStamina);
        // The sound plays only on a step where the value rose and reached Stamina.
        if (previous < save.TempStamina && save.TempStamina >= save.Stamina)
        {
            if (context.World.TryGetUniqueCinematicBorder() is null)
            {
                SoundServices.Play(LibraryServices.GetUiSoundDatabase().HudSounds.StaminaFull, Murder.Core.Sounds.SoundLayer.Any);
            }
        }
    }

    public void Start(Context context)
    {
        if (context.HasAnyEntity)
        {
            var save = SaveServices.GetOrCreateSave();
            save.SetTempStamina(context.Entity, save.Stamina);
        }
    }

}
