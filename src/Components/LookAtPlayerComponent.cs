/*
 * Component storing a maximum distance, tagged with the look_at_player event message.
 */
using Murder.Utilities.Attributes;

namespace Road.Components;

[EventMessages("look_at_player")]
public readonly struct LookAtPlayerComponent(float maxDistance) : Bang.Components.IComponent
{
    public readonly float MaxDistance = maxDistance;
}
