/*
 * Holds a float priority for interacting by shovel.
 */
using Bang.Components;

namespace Road.Components.Skills;

public readonly struct InteractOnShovelComponent : IComponent 
{
    /// <summary>
    /// Priority defaults to 0.
    /// </summary>
    public readonly float Priority = 0;

    public InteractOnShovelComponent() { }
}
