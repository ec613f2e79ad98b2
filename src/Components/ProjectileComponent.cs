/*
 * Projectile settings: speed and lifespan default to 100 and the destroy flag to true, and the
 * three-argument constructor sets those three. The 8-direction snap flag stays false unless data
 * sets it.
 */
using Bang;
using Bang.Components;
using System.Numerics;

namespace Road.Components;

public readonly struct ProjectileComponent : IComponent
{
    public readonly bool snapTo8Directions = false;
    public readonly float Speed { get; init; } = 100f;
    public readonly float Lifespan = 100f;
    public readonly bool DestroyAfter = true;

    [Serialize]
    private Vector2 Direction
    {
        set { }
    }

    public ProjectileComponent() { }

    public ProjectileComponent(float speed, float lifespan, bool destroyAfter)
    {
        Speed = speed;
        Lifespan = lifespan;
        DestroyAfter = destroyAfter;
    }
}
