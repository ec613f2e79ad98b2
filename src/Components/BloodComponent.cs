using Bang.Components;
using Murder.Attributes;

namespace Road.Components;

public readonly struct BloodComponent : IComponent
{
    /// <summary>
    /// Room id associated with this blood
    /// </summary>
    [Tooltip("Room id associated with this blood")]
    public readonly int Id = -1;

    public BloodComponent() { }
}
