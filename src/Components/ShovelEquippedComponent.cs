using Bang.Components;

namespace Road.Components;

/// <summary>
/// This component makes it so the player renders the shovel on the back.
/// </summary>
public readonly struct ShovelEquippedComponent : IComponent
{
    /// <summary>
    /// Entity whose exit this refers to; the id is stored as given without checks.
    /// </summary>
    public readonly int ExitEntityId;
    public ShovelEquippedComponent(int exitEntityId) => ExitEntityId = exitEntityId;
}
