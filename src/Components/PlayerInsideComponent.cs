/*
 * Internal runtime component storing a player entity id passed to its constructor.
 */
using Bang.Components;
using Murder.Utilities.Attributes;

namespace Road.Components;

[RuntimeOnly]
internal readonly struct PlayerInsideComponent : IComponent
{
    public readonly int PlayerEntityId;

    public PlayerInsideComponent(int playerId)
    {
        PlayerEntityId = playerId;
    }
}
