using Bang.Components;
using Murder.Utilities;

namespace Road.Components;

/// <summary>
/// Only the source entity's id is kept, not the entity itself.
/// </summary>
public readonly struct ImminentExplosionComponent : IComponent
{
    ///<summary>
    /// Entity id of the source.
    ///</summary>
    public readonly int Source;

    public ImminentExplosionComponent(int source)
    {
        Source = source;
    }

}
