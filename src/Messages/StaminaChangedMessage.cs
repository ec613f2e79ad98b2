/*
 * Message carrying float stamina and temporary stamina values plus an alert style; the
 * constructor's forceAlert argument becomes AlertStyle.
 */
using Bang.Components;
using Road.Core.Ui;

namespace Road.Messages;
public readonly struct StaminaChangedMessage : IMessage
{
    public readonly float Stamina;
    public readonly float TempStamina;

    public readonly StaminaAlertStyle AlertStyle;

    public StaminaChangedMessage(float stamina, float tempStamina, StaminaAlertStyle forceAlert)
    {
        Stamina = stamina;
        TempStamina = tempStamina;
        AlertStyle = forceAlert;
    }
}
