/*
 * Stores an animation overload component, empty-initialized by default, to use whenever an
 * interaction starts.
 */
using Bang.Components;
using Murder.Attributes;
using Murder.Components;

namespace Road.Components.Interactions;

public readonly struct AnimationOverloadOnInteraction : IComponent
{
    [Tooltip("Animation to be overloaded whenever an interaction starts.")]
    public readonly AnimationOverloadComponent Overload = new() { };

    public AnimationOverloadOnInteraction() { }
}
