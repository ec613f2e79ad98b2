namespace Road.Components;

/// <summary>
/// None is 0, so the dust particles loop by default.
/// </summary>
[Flags]
public enum LeanFlags
{
    None = 0,

    /// <summary>
    /// Do not loop the dust particles.
    /// </summary>
    DoNotLoop = 1
}
