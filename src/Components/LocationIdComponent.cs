/*
 * Tags an entity with a world location, which is WorldLocation.None until set.
 */
using Bang.Components;

namespace Road.Components;

public readonly struct LocationIdComponent : IComponent
{
    public readonly WorldLocation Location = WorldLocation.None;

    public LocationIdComponent()
    {
    }
}
