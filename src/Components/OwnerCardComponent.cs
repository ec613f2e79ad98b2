using Bang.Components;

namespace Road.Components;

/// <summary>
/// The card entity that this entity was spawned for.
/// </summary>
public readonly struct OwnerCardComponent : IComponent
{
    public readonly int EntityId;

    public OwnerCardComponent(int entityId) => EntityId = entityId;
}
