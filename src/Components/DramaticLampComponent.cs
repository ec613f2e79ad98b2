/*
 * Holds an integer order for a lamp, zero by default.
 */
using Bang.Components;

namespace Road.Components;

public readonly struct DramaticLampComponent : IComponent
{
    public readonly int Order = 0;

    public DramaticLampComponent() { }
}
