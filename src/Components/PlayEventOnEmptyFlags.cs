namespace Road.Components;

/// <summary>
/// None is 0, so the event plays each time it empties.
/// </summary>
[Flags]
public enum PlayEventOnEmptyFlags
{
    None = 0,

    /// <summary>
    /// Only play this event once and then remove the component.
    /// </summary>
    OnlyOnce = 1 << 0,
}
