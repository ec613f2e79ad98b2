/*
 * Holds a single scroll speed value, zero by default.
 */
using Bang.Components;

namespace Road.Components.Graphics;


public readonly struct ScrollSpeedComponent : IComponent
{
    public readonly float Speed = 0;

    public ScrollSpeedComponent()
    {
    }
}
