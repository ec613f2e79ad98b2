/*
 * Component storing the integer weight that a collision interaction requires, fixed at
 * construction.
 */
using Bang.Components;
using Road.Core;
using Murder.Attributes;

namespace Road.Components;

public readonly struct InteractOnCollisionWithWeightComponent(int weightRequired) : IComponent
{
    public readonly int WeightRequired = weightRequired;
}
