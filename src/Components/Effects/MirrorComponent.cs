using Bang.Components;

namespace Road.Components.Effects;

/// <summary>
/// Mirrors the entity's agent sprite from a replication component. If not available, it will use the AgentSprite.
/// </summary>
public readonly struct MirrorComponent : IComponent
{
    /// <summary>
    /// Falls back to AgentSprite when no replication component exists.
    /// </summary>
    public readonly float YOffset = 0;
    public readonly float MaxDistance = 100;

    public MirrorComponent() { }
}
