using Bang.Components;

namespace Road.Components;

/// <summary>
/// A damage over time running on an entity, and who started it.
/// </summary>
public readonly struct DamageOverTimeRuntimeComponent : IComponent
{
    public readonly DamageOverTimeComponent Base;
    public readonly int Source;

    public DamageOverTimeRuntimeComponent(DamageOverTimeComponent baseComponent, int source)
    {
        Base = baseComponent;
        Source = source;
    }
}
