namespace Road.Assets;

/// <summary>
/// When a buff ends: Simple lasts its Duration in seconds; the others end on the event they name.
/// </summary>
public enum DurationStyle
{
    Simple,
    Permanent,
    UntilIsRemoved,
    ResetsOnNextDay,
    ResetsOnRest,
    ResetsAfterDays,
}
