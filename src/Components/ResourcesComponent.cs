using Bang.Components;

namespace Road.Components;

/// <summary>
/// Whether the entity has resources ready to collect.
/// </summary>
public readonly struct ResourcesComponent : IComponent
{
    public readonly bool HasResources;

    public ResourcesComponent(bool hasResources)
    {
        HasResources = hasResources;
    }
}
