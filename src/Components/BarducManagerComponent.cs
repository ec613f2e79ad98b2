/*
 * Unique component holding the current BarducState, which starts at Setup unless a state is passed
 * in.
 */
using Bang.Components;
using Road.Barduc;

namespace Road.Components;

[Unique]
public readonly struct BarducManagerComponent : IComponent 
{
    public readonly BarducState State = BarducState.Setup;

    public BarducManagerComponent() { }

    public BarducManagerComponent(BarducState state) => State = state;
}
