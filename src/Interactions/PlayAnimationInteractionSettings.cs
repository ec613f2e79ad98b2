namespace Road.Interactions;

/// <summary>
/// Bits are 0, 4, 8, 12 and 16; their declaration order does not follow their values.
/// </summary>
[Flags]
public enum PlayAnimationInteractionSettings
{
    None,

    /// <summary>
    /// When the animation is playing, this entity will not be qualified for <see cref="InteractionComponent"/> through
    /// adding the <see cref="HighlightComponent"/> to it.
    /// </summary>
    DisableHighlightWhilePlaying = 1 << 0,

    /// <summary>
    /// Play immediately even if the player is moving.
    /// </summary>
    Immediately = 1 << 12,

    /// <summary>
    /// The animation need to finish before triggering the next.
    /// </summary>
    ClearAllButLastBeforeNext = 1 << 4,

    /// <summary>
    /// Not LooPING anymore.
    /// </summary>
    NoLoop = 1 << 8,

    /// <summary>
    /// Restarts the animation if it's already playing.
    /// </summary>
    ResetIfSame = 1 << 16,
}
