/*
 * Describes an arched projectile flight from a start position to a target, with a peak height and
 * a duration.
 */
using Bang.Components;
using System.Numerics;

namespace Road.Components.Skills;

public readonly struct ArchedProjectileComponent : IComponent
{
    public readonly Vector2 StartPosition;
    public readonly Vector2 Target;
    public readonly float MaxHeight;
    public readonly float Duration;

    /// <summary>
    /// Stores all four values exactly as given.
    /// </summary>
    public ArchedProjectileComponent(Vector2 startPosition, Vector2 target, float maxHeight, float duration)
    {
        StartPosition = startPosition;
        Target = target;
        MaxHeight = maxHeight;
        Duration = duration;
    }
}
