using Bang.Components;

namespace Road.Components;

/// <summary>
/// This component defines that the NPC knows how to follow a master AI.
/// This is used for NPCs that should move en block, such as in a stampede.
/// </summary>
public readonly struct AiFollowerComponent : IComponent
{
    /// <summary>
    /// Only the constructor sets the id, and the follower holds no other data.
    /// </summary>
    public readonly int Id = -1;

    public AiFollowerComponent(int id)
    {
        Id = id;
    }
}
