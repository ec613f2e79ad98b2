using Bang.Components;
using Murder.Attributes;
using Murder.Utilities.Attributes;
using System.Numerics;

namespace Road.Components.Util;

/// <summary>
/// Used to track the NPC position when the player is underwater and we need to make sure NPC don't render.
/// </summary>

[DoNotPersistOnSave]
[RuntimeOnly]
public readonly struct PreviousNpcPositionComponent : IComponent, IDoNotCheckOnReplaceTag
{
    /// <summary>
    /// Last known NPC position, used while the player is underwater so NPCs are not rendered.
    /// </summary>
    public readonly Vector2 Position;
    /// <summary>
    /// Time the position was recorded.
    /// </summary>
    public readonly float When;

    public PreviousNpcPositionComponent(Vector2 position, float when)
    {
        Position = position;
        When = when;
    }
}
