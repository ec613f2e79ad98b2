using Bang.Components;

namespace Road.Components.Ai;

/// <summary>
/// Alerts every creature that can be alerted within <see cref="Range"/> when added.
/// </summary>
public readonly struct BroadcastImminentExplosionComponent : IComponent
{
    public readonly float Range;

    public BroadcastImminentExplosionComponent(float range)
    {
        Range = range;
    }
}
