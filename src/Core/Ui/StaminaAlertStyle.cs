namespace Road.Core.Ui;

/// <summary>
/// NoAlert is 0, so no alert is shown by default.
/// </summary>
public enum StaminaAlertStyle
{
    NoAlert,

    /// <summary>
    /// Show low stamina only if the temp stamina is the current value.
    /// Used in dash when there's only the center part of the metter.
    /// </summary>
    AlertIfLow,

    /// <summary>
    /// Show low stamina always, when user have less than <see cref="LowStaminaScreenFx"/>.
    /// Used in skills that take away all stamina options.
    /// </summary>
    AlwaysAlert,

    /// <summary>
    /// When the player already has a temp bar, this will not show the low stamina alarm.
    /// </summary>
    Passive,

    /// <summary>
    /// Show the low stamina if the metter hit zero and there's no temp bar.
    /// </summary>
    Combo,
}
