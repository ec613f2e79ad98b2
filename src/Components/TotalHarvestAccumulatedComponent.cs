/*
 * Counts accumulated harvest. The constructor sets Amount, while a default value of the struct
 * holds 0, not 1.
 */
using Bang.Components;

namespace Road.Components;

public readonly struct TotalHarvestAccumulatedComponent : IComponent
{
    public readonly int Amount = 1;

    public TotalHarvestAccumulatedComponent(int amount)
    {
        Amount = amount;
    }
}
