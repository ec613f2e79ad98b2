/*
 * Adds an extra amount to sword hits, zero by default.
 */
using Bang.Components;

namespace Road.Components;

public readonly struct OverrideStatusOnDamageComponent : IComponent
{
    public readonly int ExtraAmountSwordHit = 0;

    public OverrideStatusOnDamageComponent()
    {
    }
}
