namespace Road.Services;

/// <summary>
/// Plain enum; Button is 0, so an unset value reads as Button.
/// </summary>
public enum InputType
{
    /// <summary>
    /// A button input, you can check for pressed and released.
    /// </summary>
    Button,

    /// <summary>
    /// An axis input, you can check for Vector2. Check for one in the [-1, 1] interval.
    /// </summary>
    Axis,

    /// <summary>
    /// A horizontal axis input, you can check for Vector2. Check for one in the [-1, 1] interval.
    /// </summary>
    AxisX
}
