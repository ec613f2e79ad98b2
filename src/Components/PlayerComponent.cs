/*
 * Unique marker for the player entity, declaring the dash, get_up and hop event messages.
 */
using Bang.Components;
using Murder.Attributes;
using Murder.Utilities.Attributes;

namespace Road.Components;

[EventMessages("dash", "get_up", "hop")]
[OnlyPersistThisComponentForEntityOnSave]
[Unique]
public readonly struct PlayerComponent : IComponent
{
    public PlayerComponent() { }
}
