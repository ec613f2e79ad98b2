/*
 * Holds a HarvestState, Full by default, or the value passed to the second constructor.
 */
using Bang.Components;

namespace Road.Components;

public readonly struct HarvestStateComponent : IComponent
{
    public readonly HarvestState State = HarvestState.Full;

    public HarvestStateComponent()
    {
    }
    public HarvestStateComponent(HarvestState state)
    {
        State = state;
    }
}
