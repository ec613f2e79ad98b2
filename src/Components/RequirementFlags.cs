namespace Road.Components;

/// <summary>
/// Flags on bits 0 to 2; they can be combined.
/// </summary>
[Flags]
public enum RequirementFlags
{
    None = 0,

    /// <summary>
    /// Will not bark, even if it has <see cref="InteractOnItemComponent"/>.
    /// </summary>
    DoNotBark = 1 << 0,

    /// <summary>
    /// This requirement will always be visible.
    /// </summary>
    ForceIcon = 1 << 1,

    /// <summary>
    /// This requirement will be displayed as a key.
    /// </summary>
    IsKeyItem = 1 << 2,
}
