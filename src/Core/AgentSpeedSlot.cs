namespace Road.Core;

/// <summary>
/// Each slot can only have one value at the time.
/// </summary>
internal enum AgentSpeedSlot
{
    /// <summary>
    /// The default speed slot, will be used if nothing else is set.
    /// </summary>
    Default,

    /// <summary>
    /// Tool speed will try to compensate the difference on the player's animation and will affect the Agent speed.
    /// </summary>
    Tool,

    /// <summary>
    /// On ai, for fight speed.
    /// </summary>
    AI,

    /// <summary>
    /// This modifier comes from flying over an <see cref="JumpAreaComponent"/>.
    /// </summary>
    JumpArea,

    /// <summary>
    /// This mod slot is controlled by <see cref="ToolUsedSituationModifierComponent"/>.
    /// </summary>
    ModArea,

    /// <summary>
    /// This mod comes from a buff that "increases player's speed by x%". Will be multiplied by the other modifiers.
    /// </summary>
    Buffs,
}
