/*
 * Component holding one KeyKind, whose only value is White.
 */
using Bang.Components;

namespace Road.Components;

public readonly struct KeyComponent(Core.KeyKind kind) : IComponent
{
    public readonly Core.KeyKind Kind = kind;
}
