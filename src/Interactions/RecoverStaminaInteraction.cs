/*
 * Refills stamina in the current save to its maximum including modifiers. It shows the alert style
 * set in Alert, which defaults to always alerting.
 */
using Bang.Entities;
using Bang.Interactions;
using Road.Assets;
using Road.Core.Ui;
using Road.Services;

namespace Road.Interactions;

public readonly struct RecoverStaminaInteraction : IInteraction
{
    public readonly StaminaAlertStyle Alert = StaminaAlertStyle.AlwaysAlert;

    public RecoverStaminaInteraction()
    {
    }

    public void Interact(Bang.World world, Entity interactor, Entity interacted)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        save.SetStamina(world, save.MaxStaminaWithModifiers, Alert);
    }
}
