/*
 * Stores a scroll origin and a scroll speed as 2D vectors, both zero unless passed in.
 */
using Bang.Components;
using System.Numerics;

namespace Road.Components.Graphics;

public readonly struct ScrollingOnlyComponent : IComponent
{
    public readonly Vector2 Origin = new(0, 0);
    public readonly Vector2 Speed = new(0, 0);

    public ScrollingOnlyComponent(Vector2 origin, Vector2 speed)
    {
        Origin = origin;
        Speed = speed;
    }
}
