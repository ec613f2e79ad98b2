using Bang.Components;
using Murder;
using Murder.Utilities.Attributes;

namespace Road.Components;

/// <summary>
/// Used in NPC logic, mainly for cutscenes so the NPCs will look towards another entity
/// </summary>
[RuntimeOnly]
public readonly struct KeepFacingComponent : IComponent
{
    /// <summary>
    /// Null means no entity to face, as with the parameterless constructor.
    /// </summary>
    public readonly int? EntityId = null;

    public KeepFacingComponent() { }

    public KeepFacingComponent(int entityId) => EntityId = entityId;

}
