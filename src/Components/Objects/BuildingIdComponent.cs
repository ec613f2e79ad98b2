/*
 * Component tagging an entity with one BuildingId, which defaults to None.
 */
using Bang.Components;

namespace Road.Components.Objects;

public readonly struct BuildingIdComponent(BuildingId id) : IComponent
{
    public readonly BuildingId Id = id;
}
