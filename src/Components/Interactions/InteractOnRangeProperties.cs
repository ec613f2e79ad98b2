namespace Road.Components.Interactions;

/// <summary>
/// None is 0; flags sit on bits 0, 1, 2, 4, 8, 12, 16 and 20.
/// </summary>
[Flags]
public enum InteractOnRangeProperties
{
    None,

    /// <summary>
    /// Don't allow player to interact with these while sitting.
    /// </summary>
    DisableInteractionWhenSitting = 1 << 0,

    /// <summary>
    /// Bit 1; kept apart from the balloon bit used by SkipDialogueCheck.
    /// </summary>
    AllowInteractionFromBehind = 1 << 1,

    /// <summary>
    /// Do not highlight this when stamina is zero.
    /// </summary>
    DisallowOnStaminaZero = 1 << 2,

    /// <summary>
    /// Use balloon to highlight
    /// </summary>
    HighlightWithBalloon = 1 << 4,

    /// <summary>
    /// Drop experience when this interaction is completed in a map.
    /// </summary>
    DropExperienceInMap = 1 << 8,

    /// <summary>
    /// Used for skills and stuff like that.
    /// </summary>
    SkipDialogueCheck = (1 << 12) | HighlightWithBalloon,

    /// <summary>
    /// Will only highlight this object if the target is on a situation (like jump or move).
    /// </summary>
    OnlyHighlightWithSituation = 1 << 16,

    /// <summary>
    /// This important entity will not qualify to a UI point even if the requirement is not valid.
    /// </summary>
    ShowImportantEvenWithoutRequirements = 1 << 20,
}
