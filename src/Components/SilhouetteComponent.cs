using Bang.Components;

namespace Road.Components;

/// <summary>
/// Adds a different shader when this entity is <see cref="TransformComponent.Position"/> is
/// southish (y+) relative to the player's position. 
/// </summary>
public readonly struct SilhouetteComponent(SilhouetteStyle style) : IComponent
{
    /// <summary>
    /// Occlude is the default (0) style.
    /// </summary>
    public readonly SilhouetteStyle Style = style;
}

/// <summary>
/// Occlude is 0, so a default component occludes.
/// </summary>
public enum SilhouetteStyle
{
    Occlude, Silhouette
}
