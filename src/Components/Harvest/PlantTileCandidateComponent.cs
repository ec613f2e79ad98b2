using Bang.Components;
using Murder.Utilities.Attributes;

namespace Road.Components.Harvest;

/// <summary>
/// Candidate that wants to get planted. Runtime-only, so it won't get deleted if the player exits from this center.
/// </summary>
[RuntimeOnly]
public readonly struct PlantTileCandidateComponent : IComponent
{
    /// <summary>
    /// Id 0 is the default when no entity is given.
    /// </summary>
    public readonly int EntityId = 0;

    public PlantTileCandidateComponent()
    {        
    }
    
    public PlantTileCandidateComponent(int entityId)
    {
        EntityId = entityId;
    }
}
