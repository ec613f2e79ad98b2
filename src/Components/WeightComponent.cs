/*
 * Component storing an entity's integer weight, fixed at construction.
 */
using Bang.Components;
using Road.Core;
using Murder.Attributes;

namespace Road.Components;

public readonly struct WeightComponent(int weight) : IComponent
{
    public readonly int Weight = weight;
}
