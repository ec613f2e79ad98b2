namespace Road.StateMachines.Computer;

/// <summary>
/// None is 0 and Close is set to 1 explicitly; the members after it follow as 2 to 5.
/// </summary>
public enum WindowAction
{
    None,

    /// <summary>
    /// Closes this target window
    /// </summary>
    Close = 1,

    /// <summary>
    /// Closes ALL windows
    /// </summary>
    Shutdown,

    /// <summary>
    /// Changes the window description and is darkened/lightened a bit.
    /// </summary>
    Update,

    /// <summary>
    /// Makes notify that the window is busy - i.e. not possible to make action.
    /// </summary>
    Busy,

    /// <summary>
    /// Makes it to speak
    /// </summary>
    Talk,
}
