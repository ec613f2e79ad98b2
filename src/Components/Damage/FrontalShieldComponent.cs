/*
 * Marks an entity as having a frontal shield at a vector offset, and declares a "hit-shield" event
 * message for it.
 */
using Bang.Components;
using Murder.Utilities.Attributes;
using System.Numerics;

namespace Road.Components.Damage;

[EventMessages( "hit-shield")]
public readonly struct FrontalShieldComponent : IComponent
{
    public readonly Vector2 Offset = Vector2.Zero;
    
    public FrontalShieldComponent()
    {        
    }
}
