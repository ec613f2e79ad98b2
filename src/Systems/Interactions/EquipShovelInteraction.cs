/*
 * Toggles a shovel between the interactor and the interacted entity. If the interactor already has
 * ShovelEquipped, or it interacts with itself, the shovel is removed, the button prompt name
 * becomes PrepareSoil and OnReturn plays. Otherwise the interacted entity's id is stored as the
 * equipped shovel, the prompt becomes ReturnHoe and OnTake plays. Both branches read and rewrite
 * the interacted entity's InteractOnButtonPress, so that entity needs the component.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder;
using Murder.Assets;
using Murder.Diagnostics;
using Murder.Utilities;
using Road.Components;
using Road.Components.Objects;
using Murder.Assets.Graphics;
using Murder.Components.Graphics;
using Murder.Services;
using Road.Core;
using Murder.Core.Sounds;
using Road.Components.Interactions;

namespace Road.Systems.Interactions;

public readonly struct EquipShovelInteraction : IInteraction
{
    /// <summary>
    /// Sounds played at the interacted entity when the shovel is taken and when it is returned.
    /// </summary>
    public readonly SoundEventId OnTake;
    public readonly SoundEventId OnReturn;

    // When the player doesn't have the shovel.
    public readonly LocalizedString PrepareSoil;

    // When the player has the shovel.
    public readonly LocalizedString ReturnHoe;

    public void Interact(World world, Entity interactor, Entity? interacted)
    {
        // A null interacted entity only logs an error and changes nothing.
        if (interacted == null)
        {
            GameLogger.Error("EquipShovel has no interacted entity?");
            return; // Something went very wrong 
        }

        // The self-interaction case sends the entity down the return branch even without
        // ShovelEquipped.
        if (interactor.HasShovelEquipped() || interactor.EntityId == interacted?.EntityId)
        {
            interactor.RemoveShovelEquipped();

            interacted.SetInteractOnButtonPress(interacted.GetInteractOnButtonPress() with
            {
                Info = interacted.GetInteractOnButtonPress().Info with
                {
                    LocalizedName = PrepareSoil
                }
            });

            // Play sound
            SoundServices.Play(OnReturn, interacted);

            return;
        }

        // The shovel is tracked by the interacted entity's id.
        interactor.SetShovelEquipped(interacted!.EntityId);
        interacted.SetInteractOnButtonPress(interacted.GetInteractOnButtonPress() with
        {
            Info = interacted.GetInteractOnButtonPress().Info with
            {
                LocalizedName = ReturnHoe
            }
        });

        // Play sound
        SoundServices.Play(OnTake, interacted);
    }
}
