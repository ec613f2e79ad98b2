/*
 * Holds an arrow direction that defaults to Enter.
 */
using Bang.Components;

namespace Road.Components;

public readonly struct ArrowComponent : IComponent
{
    public readonly ArrowDirection Direction = ArrowDirection.Enter;
    public ArrowComponent() { }
}
