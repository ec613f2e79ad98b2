namespace Road.Core.Ui;

/// <summary>
/// KeepTempStamina is 0 and so the default.
/// </summary>
public enum SetStaminaKind
{
    /// <summary>
    /// Will keep <see cref="Road.Components.Ui.StaminaInfoComponent.Temp"/>'s amount when changing
    /// <see cref="Road.Components.Ui.StaminaInfoComponent.Default"/>.
    /// </summary>
    KeepTempStamina,

    /// <summary>
    /// Will give all of the default value (if) the new value is bigger.
    /// </summary>
    ImmediatelyFillTempStamina,
}
