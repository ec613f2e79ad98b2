/*
 * Component bundling a pinball actor's elasticity, weight and radius as floats fixed at
 * construction.
 */
using Bang.Components;

namespace Road.Components.Pinball;

public readonly struct PinballActorComponent(float elasticity, float weight, float radius) : IComponent
{
    public readonly float Elasticity = elasticity;
    public readonly float Weight = weight;
    public readonly float Radius = radius;
}
