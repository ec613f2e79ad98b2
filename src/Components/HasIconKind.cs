namespace Road.Components;

/// <summary>
/// None is 0, so no icon is shown by default.
/// </summary>
public enum HasIconKind
{
    None,

    /// <summary>
    /// This entity will check if any child have the item and requirement and will display that on top.
    /// </summary>
    ItemOutput,
}
