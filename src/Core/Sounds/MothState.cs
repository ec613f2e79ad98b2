namespace Road.Core.Sounds;

/// <summary>
/// Moth is 0 and so the default state.
/// </summary>
public enum MothState
{
    /// <summary>
    /// State affected by <see cref="MothBlackboardSaveData.IsMothSizeAffectedBySituation"/>
    /// </summary>
    Moth,
    /// <summary>
    /// Can't be interrupted, will never leave until playback stops.
    /// </summary>
    PersonSized,
    /// <summary>
    /// Can't be interrupted, will never leave until playback stops.
    /// </summary>
    CloseUp,
    /// <summary>
    /// Close up but interruptable.
    /// </summary>
    CloseUpZooming,
}
