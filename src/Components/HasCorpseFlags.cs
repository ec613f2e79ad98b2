namespace Road.Components;

/// <summary>
/// Flags on bits 0, 4, 8 and 12 with room for more between them.
/// </summary>
[Flags]
public enum HasCorpseFlags
{
    None = 0,

    /// <summary>
    /// Prevents changing the flip.
    /// </summary>
    LockFlipping = 1 << 0,

    /// <summary>
    /// Play an animation before adding the corpse
    /// </summary>
    HasDeathAnimation = 1 << 4,

    /// <summary>
    /// Play the die sound when this is added to the map.
    /// </summary>
    PlayDieAnimation = 1 << 8,

    /// <summary>
    /// Do not send an event when destroying self on corpse replace.
    /// </summary>
    SkipSendDieEvent = 1 << 12,
}
