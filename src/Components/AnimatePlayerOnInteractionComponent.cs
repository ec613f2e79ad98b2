/*
 * Component that stores one animation name as a string, set at construction.
 */
using Bang.Components;
using Road.Core;

namespace Road.Components;

public readonly struct AnimatePlayerOnInteractionComponent(string animation) : IComponent
{
    public readonly string Animation = animation;
}
