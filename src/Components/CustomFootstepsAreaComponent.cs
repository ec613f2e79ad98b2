/*
 * Gives an area a footstep floor kind and a priority, defaulting to Default and 0.
 */
using Bang.Components;
using Road.Core;

namespace Road.Components;

public readonly struct CustomFootstepsAreaComponent : IComponent
{
    public readonly FloorKind FloorType = FloorKind.Default;

    public readonly int Priority = 0;

    public CustomFootstepsAreaComponent() { }
}
