using Bang.Components;

namespace Road.Components;

/// <summary>
/// This component defines that the NPC knows how to manage others.
/// This is used for NPCs that should move en block, such as in a stampede.
/// </summary>
public readonly struct AiMasterComponent : IComponent
{
    /// <summary>
    /// The id is the master's only data and is set once by the constructor.
    /// </summary>
    public readonly int Id;

    public AiMasterComponent(int id)
    {
        Id = id;
    }
}
